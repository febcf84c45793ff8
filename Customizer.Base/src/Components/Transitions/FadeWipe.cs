using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace Customizer.Components.Transitions;

/// <summary>
/// Fades the old slide out while the new one fades in; XAML writes it {FadeWipe}.
/// </summary>
public class FadeWipe : MarkupExtension, ITransitionWipe
{
    private static readonly TimeSpan Duration = TimeSpan.FromMilliseconds(300);

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public Task Wipe(TransitionerSlide fromSlide, TransitionerSlide toSlide) =>
        Task.WhenAll(Fade(1, 0).RunAsync(fromSlide), Fade(0, 1).RunAsync(toSlide));

    private static Animation Fade(double from, double to) => new()
    {
        Duration = Duration,
        Children =
        {
            new KeyFrame { Cue = new Cue(0d), Setters = { new Setter(Visual.OpacityProperty, from) } },
            new KeyFrame { Cue = new Cue(1d), Setters = { new Setter(Visual.OpacityProperty, to) } }
        }
    };
}
