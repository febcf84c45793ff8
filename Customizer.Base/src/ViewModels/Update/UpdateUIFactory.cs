/*
 * Implements the NetSparkle updater's UI factory. It builds the checking and update-available
 * windows and turns each status report into a message window, all carrying the icon given at
 * construction. The release notes templates fall back to UpdateAvailableViewModel's defaults when
 * they are passed null or empty.
 */
using System.Collections.Generic;
using Avalonia.Media.Imaging;
using Customizer.Views.Update;
using NetSparkleUpdater;
using NetSparkleUpdater.Interfaces;

namespace Customizer.ViewModels.Update;

/// <summary>
/// The update service's windows: the checking window, the update-available window and the message windows, with the application icon.
/// </summary>
public class UpdateUIFactory : IUIFactory
{
    private readonly Bitmap _icon;

    public UpdateUIFactory(Bitmap icon, string releaseNotesSeparatorTemplate = "", string additionalReleaseNotesHeaderHtml = "")
    {
        _icon = icon;
        // An empty string, the parameter default, selects the built-in template; both template
        // properties can still be replaced after construction.
        ReleaseNotesHTMLTemplate = string.IsNullOrEmpty(releaseNotesSeparatorTemplate)
            ? UpdateAvailableViewModel.GetDefaultReleaseNotesTemplate()
            : releaseNotesSeparatorTemplate;
        AdditionalReleaseNotesHeaderHTML = string.IsNullOrEmpty(additionalReleaseNotesHeaderHtml)
            ? UpdateAvailableViewModel.GetDefaultAdditionalHeaderHTML()
            : additionalReleaseNotesHeaderHtml;
    }

    /// <summary>
    /// Fetches and formats the release notes instead of the default grabber.
    /// </summary>
    public ReleaseNotesGrabber? ReleaseNotesGrabberOverride { get; set; }

    public string ReleaseNotesHTMLTemplate { get; set; }

    public string AdditionalReleaseNotesHeaderHTML { get; set; }

    public ICheckingForUpdates CreateCheckingForUpdatesWindow()
    {
        return new CheckingForUpdatesView(_icon);
    }

    public void ShowVersionIsUpToDate() =>
        ShowMessage("You have the latest version of Customizer.");

    public void ShowVersionIsSkippedByUserRequest() =>
        ShowMessage("You have chosen to skip this version.");

    /// <summary>
    /// The appcast address is left out, so the user sees only a generic retry text; the download
    /// error below shows just its message.
    /// </summary>
    public void ShowCannotDownloadAppcast(string? appcastUrl) =>
        ShowMessage("Could not check for updates. Please try again later.");

    public void ShowDownloadErrorMessage(string message, string? appcastUrl) =>
        ShowMessage($"The update could not be downloaded: {message}");

    /// <summary>
    /// UpdateAvailableViewModel reads updates[0] for its headline, so the list must not be empty.
    /// </summary>
    public IUpdateAvailable CreateUpdateAvailableWindow(List<AppCastItem> updates, string currentVersion) =>
        new UpdateAvailableView(new UpdateAvailableViewModel(updates, currentVersion), _icon);

    private void ShowMessage(string message)
    {
        var window = new MessageNotificationView(new MessageNotificationViewModel { Message = message }, _icon);
        // Show is not modal, so each call returns at once and several message windows can be open
        // together.
        window.Show();
    }
}
