// Stand-in for NetSparkleUpdater.AppCastItem and the appcast reader (package NetSparkleUpdater,
// not served): one <item> of a Sparkle RSS appcast.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace NetSparkleUpdater;

public class AppCastItem
{
    public const string SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

    public string? Title { get; set; }

    /// <summary>The version as it appears in the appcast (sparkle:version).</summary>
    public string Version { get; set; } = string.Empty;

    public string? ShortVersion { get; set; }

    public string? DownloadLink { get; set; }

    public string? DownloadSignature { get; set; }

    public string? ReleaseNotesLink { get; set; }

    public string? ReleaseNotesSignature { get; set; }

    /// <summary>Release notes given inline (description).</summary>
    public string? Description { get; set; }

    public DateTime PublicationDate { get; set; } = DateTime.MinValue;

    public string? OperatingSystem { get; set; }

    public long UpdateSize { get; set; }

    public string? MIMEType { get; set; }

    public bool IsCriticalUpdate { get; set; }

    /// <summary>Reads the items of an RSS appcast.</summary>
    public static List<AppCastItem> Parse(string appcastXml)
    {
        XNamespace sparkle = SparkleNamespace;
        var items = new List<AppCastItem>();
        foreach (var item in XDocument.Parse(appcastXml).Descendants("item"))
        {
            var enclosure = item.Element("enclosure");
            var castItem = new AppCastItem
            {
                Title = item.Element("title")?.Value,
                Version = (string?)enclosure?.Attribute(sparkle + "version") ?? item.Element(sparkle + "version")?.Value ?? string.Empty,
                ShortVersion = (string?)enclosure?.Attribute(sparkle + "shortVersionString") ?? item.Element(sparkle + "shortVersionString")?.Value,
                DownloadLink = (string?)enclosure?.Attribute("url"),
                DownloadSignature = (string?)enclosure?.Attribute(sparkle + "edSignature") ?? (string?)enclosure?.Attribute(sparkle + "signature"),
                OperatingSystem = (string?)enclosure?.Attribute(sparkle + "os"),
                MIMEType = (string?)enclosure?.Attribute("type"),
                UpdateSize = long.TryParse((string?)enclosure?.Attribute("length"), out var size) ? size : 0,
                ReleaseNotesLink = item.Element(sparkle + "releaseNotesLink")?.Value.Trim(),
                ReleaseNotesSignature = (string?)item.Element(sparkle + "releaseNotesLink")?.Attribute(sparkle + "signature"),
                Description = item.Element("description")?.Value,
                IsCriticalUpdate = item.Element(sparkle + "criticalUpdate") != null,
            };
            if (item.Element("pubDate")?.Value is { } pubDate &&
                DateTime.TryParse(pubDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out var date))
                castItem.PublicationDate = date;
            if (!string.IsNullOrWhiteSpace(castItem.Version))
                items.Add(castItem);
        }
        return items;
    }

    /// <summary>True if the item names no operating system or names the one this runs on.</summary>
    public bool IsForThisOperatingSystem()
    {
        if (string.IsNullOrWhiteSpace(OperatingSystem))
            return true;
        var os = OperatingSystem.Trim().ToLowerInvariant();
        return os switch
        {
            "windows" or "win" => System.OperatingSystem.IsWindows(),
            "macos" or "mac" or "osx" => System.OperatingSystem.IsMacOS(),
            "linux" => System.OperatingSystem.IsLinux(),
            _ => false,
        };
    }

    /// <summary>Compares two version strings: numeric parts first, a pre-release (-x) below its release.</summary>
    public static int CompareVersions(string? left, string? right)
    {
        static (Version, string) Split(string? v)
        {
            v = (v ?? string.Empty).Trim().TrimStart('v', 'V');
            var plus = v.IndexOf('+');
            if (plus >= 0) v = v[..plus];
            var dash = v.IndexOf('-');
            var pre = dash >= 0 ? v[(dash + 1)..] : string.Empty;
            var numbers = (dash >= 0 ? v[..dash] : v).Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).ToList();
            while (numbers.Count < 2) numbers.Add(0);
            return (new Version(string.Join('.', numbers.Take(4))), pre);
        }

        var (lv, lp) = Split(left);
        var (rv, rp) = Split(right);
        // 1.2 and 1.2.0 are the same version
        var c = Normalize(lv).CompareTo(Normalize(rv));
        if (c != 0) return c;
        if (lp.Length == 0 && rp.Length == 0) return 0;
        if (lp.Length == 0) return 1;
        if (rp.Length == 0) return -1;
        return string.Compare(lp, rp, StringComparison.OrdinalIgnoreCase);

        static Version Normalize(Version v) => new(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
    }
}
