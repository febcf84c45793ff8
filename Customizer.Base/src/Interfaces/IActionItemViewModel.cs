namespace Customizer.Interfaces;

/// <summary>
/// The content of one action of an event: it writes its part of the action JSON.
/// </summary>
public interface IActionItemViewModel
{
    string GenerateResult();
}
