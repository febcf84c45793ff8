namespace Customizer.Components.Transitions;

/// <summary>
/// Content that plays opening effects when it appears (see <see cref="TransitioningContentBase"/>).
/// </summary>
public class TransitioningContent : TransitioningContentBase
{
}
