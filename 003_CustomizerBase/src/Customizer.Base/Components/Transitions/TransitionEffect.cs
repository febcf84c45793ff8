using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Media.Transformation;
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
            TransitionEffectKind.FadeIn => (Visual.OpacityProperty, 0d, (object)1d),
            TransitionEffectKind.SlideInFromLeft => (Visual.RenderTransformProperty, Translate(-SlideDistance, 0), Translate(0, 0)),
            TransitionEffectKind.SlideInFromRight => (Visual.RenderTransformProperty, Translate(SlideDistance, 0), Translate(0, 0)),
            TransitionEffectKind.SlideInFromBottom => (Visual.RenderTransformProperty, Translate(0, SlideDistance), Translate(0, 0)),
            TransitionEffectKind.SlideInFromTop => (Visual.RenderTransformProperty, Translate(0, -SlideDistance), Translate(0, 0)),
            _ => ((AvaloniaProperty?)null, (object?)null, (object?)null)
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

    internal static TransformOperations Translate(double x, double y) =>
        TransformOperations.Parse(FormattableString.Invariant($"translate({x}px, {y}px)"));
}
