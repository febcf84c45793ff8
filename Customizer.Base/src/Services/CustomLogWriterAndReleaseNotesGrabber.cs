using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Customizer.ViewModels.Update;
using FluentAvalonia.UI.Media;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.SignatureVerifiers;
using Splat;
using System;
using System.Net.Http;
using Customizer.Interfaces;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Customizer.Services;

/// <summary>
/// A custom log writer that uses the <see cref="Splat.LogHost"/> to log messages.
/// </summary>
internal class CustomLogWriter : LogWriter
{
    private readonly IFullLogger _logger;

    public CustomLogWriter(IFullLogger instance)
    {
        _logger = instance;
    }

    /// <summary>
    /// Print a message to the log.
    /// </summary>
    /// <param name="message">Message format string.</param>
    /// <param name="arguments">Additional arguments for the message format string</param>
    public override void PrintMessage(string message, params object[] arguments) =>
        _logger.Info(string.Format(message, arguments));
}

internal class CustomReleaseNotesGrabber : ReleaseNotesGrabber
{
    public CustomReleaseNotesGrabber(SparkleUpdater sparkle) : base(UpdateAvailableViewModel.GetDefaultReleaseNotesTemplate(),
                                                                    UpdateAvailableViewModel.GetDefaultAdditionalHeaderHTML(),
                                                                    sparkle)
    {

    }

    public override string GetLoadingText()
    {
        // Creates a string with the background color set to transparent, 
        // text color so the text is visible, etc. 
        // This is needed for a nice window in both light and dark theme!
        var defaultBackgroundColor = "transparent";
        var defaultForegroundColor = GetColorForTheme("TextFillColorPrimaryBrush");
        var defaultAccentColor = GetColorForTheme("AccentTextFillColorPrimaryBrush");

        var rawText = InitialHTML.Replace("|>0<|", defaultBackgroundColor, StringComparison.OrdinalIgnoreCase)
                                 .Replace("|>1<|", defaultForegroundColor, StringComparison.OrdinalIgnoreCase)
                                 .Replace("|>2<|", defaultAccentColor, StringComparison.OrdinalIgnoreCase);

        return rawText + LoadingHTML + "</body></html>";
    }

    public override async Task<string> DownloadAllReleaseNotes(List<AppCastItem> items, AppCastItem latestVersion, CancellationToken cancellationToken)
    {
        // Creates a string with the background color set to transparent, 
        // text color so the text is visible, etc. 
        // This is needed for a nice window in both light and dark theme!
        var latestBackgroundColor = GetColorForTheme("SystemFillColorSuccessBackgroundBrush");
        var latestForegroundColor = GetColorForTheme("TextFillColorPrimaryBrush");
        var defaultBackgroundColor = "transparent";
        var defaultForegroundColor = GetColorForTheme("TextFillColorPrimaryBrush");

        var pageBackgroundColor = "transparent";
        var pageForegroundColor = GetColorForTheme("TextFillColorPrimaryBrush");
        var pageAccentColor = GetColorForTheme("AccentTextFillColorPrimaryBrush");

        _sparkle.LogWriter.PrintMessage("Preparing to initialize release notes...");

        var rawText = InitialHTML.Replace("|>0<|", pageBackgroundColor, StringComparison.OrdinalIgnoreCase)
                                  .Replace("|>1<|", pageForegroundColor, StringComparison.OrdinalIgnoreCase)
                                  .Replace("|>2<|", pageAccentColor, StringComparison.OrdinalIgnoreCase);
        var sb = new StringBuilder(rawText);

        bool hasAddedFirstItem = false;
        foreach (var castItem in items)
        {
            _sparkle.LogWriter.PrintMessage("Initializing release notes for {0}", castItem.Version);

            var notes = await GetReleaseNotes(castItem, _sparkle, cancellationToken);
            sb.Append(String.Format((hasAddedFirstItem ? "<br/>" : "") + ReleaseNotesTemplate,
                                    castItem.Version, // grab the version as it appears in the app cast
                                    castItem.PublicationDate != DateTime.MinValue && // if there's no pubDate then print out nothing
                                    castItem.PublicationDate != DateTime.MaxValue
                                        ? castItem.PublicationDate.ToString(DateFormat) // format into readable date
                                        : "",
                                    notes, // add the release notes HTML/markdown that we downloaded from remote or local source
                                    latestVersion.Version.Equals(castItem.Version) ? latestBackgroundColor : defaultBackgroundColor,
                                    latestVersion.Version.Equals(castItem.Version) ? latestForegroundColor : defaultForegroundColor));
            hasAddedFirstItem = true;
        }
        sb.Append(@"</body></html>");
        _sparkle.LogWriter.PrintMessage("Done initializing release notes!");
        return sb.ToString();
    }

    /// <summary>
    /// Returns the HTML-color for a given brush resource in the current theme.
    /// This method retrieves a SolidColorBrush by its key and converts its
    /// current color into an HTML hex string.
    /// </summary>
    /// <param name="brushKey">The resource key of the brush to look up</param>
    private string GetColorForTheme(string brushKey)
    {
        Color color = ((SolidColorBrush)Application.Current.FindResource(Application.Current.RequestedThemeVariant, brushKey)).Color;
        Color2 colorConverter  = new(color);
        return colorConverter.ToHTML(true);
    }

    protected override HttpClient CreateHttpClient()
    {
        var httpClient = base.CreateHttpClient();
        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Customizer");
        return httpClient;
    }

    protected override HttpClient CreateHttpClient(HttpClientHandler handler)
    {
        var httpClient = base.CreateHttpClient(handler);
        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Customizer");
        return httpClient;
    }
}
