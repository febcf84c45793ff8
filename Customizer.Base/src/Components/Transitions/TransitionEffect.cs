using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Media;
using Avalonia.Styling;

namespace Customizer.Components.Transitions;

/// <summary>
/// An opening effect of a <see cref="TransitioningContentBase"/>: a fade or a short slide in.
/// </summary>
public class TransitionEffect
{
    private const double SlideDistance = 40;

    public TransitionEffectKind Kind { get; set; }

    public TimeSpan Duration { get; set; } = TimeSpan.FromMilliseconds(400);

    public TimeSpan StartDelay { get; set; }

    /// <summary>
    /// Plays the effect on <paramref name="target"/>, <paramref name="offset"/> after its own start delay.
    /// </summary>
    internal Task RunAsync(Animatable target, TimeSpan offset, CancellationToken cancellationToken)
    {
        var (property, from, to) = Kind switch
        {
            TransitionEffectKind.FadeIn => (Visual.OpacityProperty, 0d, 1d),
            TransitionEffectKind.SlideInFromLeft => (TranslateTransform.XProperty, -SlideDistance, 0d),
            TransitionEffectKind.SlideInFromRight => (TranslateTransform.XProperty, SlideDistance, 0d),
            TransitionEffectKind.SlideInFromBottom => (TranslateTransform.YProperty, SlideDistance, 0d),
            TransitionEffectKind.SlideInFromTop => (TranslateTransform.YProperty, -SlideDistance, 0d),
            _ => ((AvaloniaProperty?)null, 0d, 0d)
        };

        if (property is null)
            return Task.CompletedTask;

        var animation = new Animation
        {
            Duration = Duration,
            Delay = StartDelay + offset,
            FillMode = FillMode.Backward,
            Easing = new CubicEaseOut(),
            Children =
            {
                new KeyFrame { Cue = new Cue(0d), Setters = { new Setter(property, from) } },
                new KeyFrame { Cue = new Cue(1d), Setters = { new Setter(property, to) } }
            }
        };

        return animation.RunAsync(target, cancellationToken);
    }
}
