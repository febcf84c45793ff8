using System.Collections.Generic;
using NetSparkleUpdater;

namespace Customizer.ViewModels.Update;

/// <summary>
/// The update-available window: the offered versions, newest first; and the HTML templates of their release notes.
/// </summary>
public class UpdateAvailableViewModel
{
    public UpdateAvailableViewModel(List<AppCastItem> updates, string currentVersion)
    {
        Updates = updates;
        InfoText = $"Customizer {updates[0].Version} is now available (you have {currentVersion}). Would you like to download it now?";
    }

    public List<AppCastItem> Updates { get; }

    public string InfoText { get; }

    /// <summary>
    /// Template of one release: {0} version, {1} date, {2} notes, {3} background colour, {4} text colour.
    /// </summary>
    public static string GetDefaultReleaseNotesTemplate() =>
        "<div style=\"border: 1px solid #8888; border-radius: 4px; background: {3}; color: {4};\">" +
        "<div style=\"font-size: 18px; padding: 5px;\">Version {0}<span style=\"float: right; font-size: 12px;\">{1}</span></div>" +
        "<div style=\"padding: 5px;\">{2}</div></div>";

    /// <summary>
    /// Head of the release notes page: |&gt;0&lt;| background, |&gt;1&lt;| text and |&gt;2&lt;| link colours.
    /// </summary>
    public static string GetDefaultAdditionalHeaderHTML() =>
        "<style>body { background: |>0<|; color: |>1<|; font-family: sans-serif; } a { color: |>2<|; }</style>";
}
