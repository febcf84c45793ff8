using System;
using Avalonia.Media.Imaging;
using Customizer.Views.Update;
using NetSparkleUpdater;
using NetSparkleUpdater.Interfaces;

namespace Customizer.ViewModels.Update;

/// <summary>
/// The update service's windows: the checking window and the message windows, with the application icon.
/// </summary>
public class UpdateUIFactory : IUIFactory
{
    private readonly Bitmap _icon;

    public UpdateUIFactory(Bitmap icon, string releaseNotesSeparatorTemplate = "", string additionalReleaseNotesHeaderHtml = "")
    {
        _icon = icon;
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

    public ICheckingForUpdates ShowCheckingForUpdates(SparkleUpdater sparkle)
    {
        var window = new CheckingForUpdatesView(_icon);
        ((ICheckingForUpdates)window).Show();
        return window;
    }

    public void ShowVersionIsUpToDate(SparkleUpdater sparkle) =>
        ShowMessage("You have the latest version of Customizer.");

    public void ShowVersionIsSkippedByUserRequest(SparkleUpdater sparkle) =>
        ShowMessage("You have chosen to skip this version.");

    public void ShowCannotDownloadAppcast(SparkleUpdater sparkle, string? appcastUrl) =>
        ShowMessage("Could not check for updates. Please try again later.");

    public void ShowDownloadErrorMessage(SparkleUpdater sparkle, string message, string? appcastUrl) =>
        ShowMessage($"The update could not be downloaded: {message}");

    public void ShowUnknownInstallerFormatMessage(SparkleUpdater sparkle, string downloadFileName) =>
        ShowMessage($"The update file {downloadFileName} cannot be installed.");

    private void ShowMessage(string message)
    {
        var window = new MessageNotificationView(new MessageNotificationViewModel { Message = message }, _icon);
        window.Show();
    }
}
