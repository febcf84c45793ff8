namespace Customizer.Components.Transitions;

/// <summary>
/// The kinds of opening effect of a <see cref="TransitionEffect"/>.
/// </summary>
public enum TransitionEffectKind
{
    None,
    FadeIn,
    SlideInFromLeft,
    SlideInFromRight,
    SlideInFromBottom,
    SlideInFromTop
}
