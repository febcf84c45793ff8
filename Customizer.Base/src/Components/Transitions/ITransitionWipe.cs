using System.Threading.Tasks;

namespace Customizer.Components.Transitions;

/// <summary>
/// Takes a slide away while the next one comes in.
/// </summary>
public interface ITransitionWipe
{
    Task Wipe(TransitionerSlide fromSlide, TransitionerSlide toSlide);
}
