using System;
using Avalonia.Markup.Xaml;

namespace Customizer.Components.Transitions;

/// <summary>
/// Markup extension giving a <see cref="TransitionEffect"/>: {TransitionEffect FadeIn, StartDelay=0:0:1}.
/// </summary>
public class TransitionEffectExtension : MarkupExtension
{
    public TransitionEffectExtension()
    {
    }

    public TransitionEffectExtension(TransitionEffectKind kind)
    {
        Kind = kind;
    }

    public TransitionEffectKind Kind { get; set; }

    public TimeSpan Duration { get; set; } = TimeSpan.FromMilliseconds(400);

    public TimeSpan StartDelay { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return new TransitionEffect { Kind = Kind, Duration = Duration, StartDelay = StartDelay };
    }
}
