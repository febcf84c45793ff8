using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;

namespace Customizer.Components.Transitions;

/// <summary>
/// Slides the old slide out to the left and fades it, above the new one; XAML writes it {SlideOutWipe}.
/// </summary>
public class SlideOutWipe : MarkupExtension, ITransitionWipe
{
    private static readonly TimeSpan Duration = TimeSpan.FromMilliseconds(300);

    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public async Task Wipe(TransitionerSlide fromSlide, TransitionerSlide toSlide)
    {
        var animation = new Animation
        {
            Duration = Duration,
            Easing = new CubicEaseIn(),
            Children =
            {
                new KeyFrame
                {
                    Cue = new Cue(0d),
                    Setters =
                    {
                        new Setter(Visual.OpacityProperty, 1d),
                        new Setter(TranslateTransform.XProperty, 0d)
                    }
                },
                new KeyFrame
                {
                    Cue = new Cue(1d),
                    Setters =
                    {
                        new Setter(Visual.OpacityProperty, 0d),
                        new Setter(TranslateTransform.XProperty, -fromSlide.Bounds.Width)
                    }
                }
            }
        };

        fromSlide.ZIndex = 1;
        await animation.RunAsync(fromSlide);
        fromSlide.ZIndex = 0;
    }
}
