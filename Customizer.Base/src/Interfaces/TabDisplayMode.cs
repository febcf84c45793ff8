namespace Customizer.Interfaces;

/// <summary>
/// What a tab header shows under its title.
/// </summary>
public enum TabDisplayMode
{
    TitleOnly,
    TitleAndDescription,
    TitleAndProgress
}
