namespace Customizer.Extensions;

/// <summary>
/// What happens to the keyboard focus of an input when its value is committed with Enter.
/// </summary>
public enum CommitFocus
{
    /// <summary>The input keeps the focus.</summary>
    None,

    /// <summary>The input loses the focus.</summary>
    Lose
}
