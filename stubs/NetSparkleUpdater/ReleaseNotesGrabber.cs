// Stand-in for NetSparkleUpdater.ReleaseNotesGrabber (package NetSparkleUpdater, not served): builds
// the release-notes HTML of the offered versions from each item's description or notes link.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NetSparkleUpdater;

public class ReleaseNotesGrabber
{
    /// <summary>Page head; |&gt;0&lt;|, |&gt;1&lt;|, |&gt;2&lt;| stand for background, text and link colours.</summary>
    protected string InitialHTML;

    /// <summary>Shown while the notes download.</summary>
    protected string LoadingHTML = "<p><em>Loading release notes...</em></p>";

    /// <summary>One version's block: {0} version, {1} date, {2} notes, {3} background, {4} text colour.</summary>
    protected string ReleaseNotesTemplate;

    /// <summary>Format of the publication date.</summary>
    public string DateFormat { get; set; } = "D";

    protected SparkleUpdater _sparkle;

    public ReleaseNotesGrabber(string releaseNotesTemplate, string htmlHeadAddition, SparkleUpdater sparkle)
    {
        _sparkle = sparkle;
        ReleaseNotesTemplate = string.IsNullOrWhiteSpace(releaseNotesTemplate)
            ? "<div style=\"border: 1px #ccc solid; padding: 5px; background: {3}; color: {4};\">" +
              "<h3>Version {0} <span style=\"font-size: small; font-weight: normal;\">{1}</span></h3>{2}</div>"
            : releaseNotesTemplate;
        InitialHTML = "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" +
                      (htmlHeadAddition ?? string.Empty) +
                      "<style>body { background: |>0<|; color: |>1<|; font-family: sans-serif; } a { color: |>2<|; }</style>" +
                      "</head><body>";
    }

    public virtual string GetLoadingText() => InitialHTML + LoadingHTML + "</body></html>";

    /// <summary>The notes of every item, newest first, the latest version highlighted.</summary>
    public virtual async Task<string> DownloadAllReleaseNotes(List<AppCastItem> items, AppCastItem latestVersion, CancellationToken cancellationToken)
    {
        var sb = new StringBuilder(InitialHTML);
        foreach (var castItem in items)
        {
            var notes = await GetReleaseNotes(castItem, _sparkle, cancellationToken);
            sb.Append(string.Format(ReleaseNotesTemplate,
                                    castItem.Version,
                                    castItem.PublicationDate != DateTime.MinValue && castItem.PublicationDate != DateTime.MaxValue
                                        ? castItem.PublicationDate.ToString(DateFormat)
                                        : "",
                                    notes,
                                    "transparent",
                                    "inherit"));
        }
        sb.Append("</body></html>");
        return sb.ToString();
    }

    /// <summary>The item's inline description, else the text at its release-notes link.</summary>
    protected virtual async Task<string> GetReleaseNotes(AppCastItem item, SparkleUpdater sparkle, CancellationToken cancellationToken)
    {
        if (!string.IsNullOrWhiteSpace(item.Description))
            return item.Description;
        if (string.IsNullOrWhiteSpace(item.ReleaseNotesLink))
            return string.Empty;

        try
        {
            var uri = new Uri(item.ReleaseNotesLink);
            string notes;
            if (uri.IsFile)
            {
                notes = await File.ReadAllTextAsync(uri.LocalPath, cancellationToken);
            }
            else
            {
                using var client = CreateHttpClient();
                notes = await client.GetStringAsync(uri, cancellationToken);
            }

            // Plain text and markdown are shown as they are written.
            return uri.AbsolutePath.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) ||
                   uri.AbsolutePath.EndsWith(".html", StringComparison.OrdinalIgnoreCase)
                ? notes
                : "<pre style=\"white-space: pre-wrap;\">" + WebUtility.HtmlEncode(notes) + "</pre>";
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            sparkle.LogWriter.PrintMessage("Cannot download release notes from {0}: {1}", item.ReleaseNotesLink, e.Message);
            return "<p><em>Release notes could not be downloaded.</em></p>";
        }
    }

    protected virtual HttpClient CreateHttpClient() => new();

    protected virtual HttpClient CreateHttpClient(HttpClientHandler handler) => new(handler);
}
