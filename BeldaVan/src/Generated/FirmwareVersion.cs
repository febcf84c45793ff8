/*
 * Parses and orders firmware version strings of the form major.minor[.patch][-prerelease][+build],
 * with an optional leading v. The throwing constructor and TryParse both go through TryParseParts.
 * Comparison treats a missing patch as 0 and ignores the build part, and equality and hashing are
 * derived from the same rules, so "1.2" and "1.2.0" are the same key in a dictionary.
 */
namespace Generated;

public class FirmwareVersion : IComparable<FirmwareVersion>, IEquatable<FirmwareVersion>
{
    public int Major { get; }
    public int Minor { get; }
    /// <summary>-1 when the version string names no patch ("1.2").</summary>
    public int Patch { get; }
    public string PreRelease { get; }
    public string Build { get; }
    public bool IsPreRelease => PreRelease.Length > 0;

    public FirmwareVersion(string version, bool ignoreBuild)
    {
        if (!TryParseParts(version, ignoreBuild, out var major, out var minor, out var patch, out var pre, out var build))
            throw new FormatException($"Invalid firmware version: {version}");
        Major = major; Minor = minor; Patch = patch; PreRelease = pre; Build = build;
    }

    private FirmwareVersion(int major, int minor, int patch)
    {
        Major = major; Minor = minor; Patch = patch; PreRelease = string.Empty; Build = string.Empty;
    }

    private static bool TryParseParts(string? version, bool ignoreBuild, out int major, out int minor, out int patch, out string pre, out string build)
    {
        // Out parameters must be assigned on every return path; Patch stays -1 unless a third part
        // is found.
        major = minor = 0; patch = -1; pre = build = string.Empty;
        if (string.IsNullOrWhiteSpace(version)) return false;
        var v = version.Trim().TrimStart('v', 'V');
        var plus = v.IndexOf('+');
        // The build part is cut off before the pre-release, so "1.2.3-rc.1+abc" gives build "abc"
        // and then pre-release "rc.1". With ignoreBuild the build text is dropped but still
        // removed from the numbers.
        if (plus >= 0) { build = ignoreBuild ? string.Empty : v[(plus + 1)..]; v = v[..plus]; }
        var dash = v.IndexOf('-');
        if (dash >= 0) { pre = v[(dash + 1)..]; v = v[..dash]; }
        var parts = v.Split('.');
        if (parts.Length is < 2 or > 3 || !int.TryParse(parts[0], out major) || !int.TryParse(parts[1], out minor)) return false;
        if (parts.Length == 3 && !int.TryParse(parts[2], out patch)) return false;
        return major >= 0 && minor >= 0;
    }

    public static FirmwareVersion Parse(string version, bool ignoreBuild = false) => new(version, ignoreBuild);

    public static bool TryParse(string? version, out FirmwareVersion result) => TryParse(version, false, out result);

    public static bool TryParse(string? version, bool ignoreBuild, out FirmwareVersion result)
    {
        result = null!;
        // The string is parsed twice, once here as a check and once in the constructor, which
        // cannot throw because the same input already passed.
        if (!TryParseParts(version, ignoreBuild, out _, out _, out _, out _, out _)) return false;
        result = new FirmwareVersion(version!, ignoreBuild);
        return true;
    }

    /// <summary>The version without pre-release and build parts.</summary>
    public FirmwareVersion BaseVersion() => new(Major, Minor, Patch);

    public int CompareTo(FirmwareVersion? other)
    {
        if (other is null) return 1;
        var c = Major.CompareTo(other.Major);
        if (c == 0) c = Minor.CompareTo(other.Minor);
        // A missing patch (-1) counts as 0 here, so 1.2 and 1.2.0 compare equal.
        if (c == 0) c = Math.Max(Patch, 0).CompareTo(Math.Max(other.Patch, 0));
        // A release ranks above a pre-release with the same numbers: 1.1-rc.1 < 1.1.
        if (c == 0 && IsPreRelease != other.IsPreRelease) c = IsPreRelease ? -1 : 1;
        if (c == 0) c = ComparePreRelease(PreRelease, other.PreRelease);
        return c;
    }

    private static int ComparePreRelease(string a, string b)
    {
        var pa = a.Split('.');
        var pb = b.Split('.');
        for (var i = 0; i < Math.Min(pa.Length, pb.Length); i++)
        {
            // Identifiers compare as numbers when both are integers, else ordinally: rc.2 < rc.10,
            // and beta > alpha.
            var c = int.TryParse(pa[i], out var na) && int.TryParse(pb[i], out var nb)
                ? na.CompareTo(nb)
                : string.CompareOrdinal(pa[i], pb[i]);
            if (c != 0) return c;
        }
        // When the shared identifiers are equal, the longer list ranks higher: rc < rc.1.
        return pa.Length.CompareTo(pb.Length);
    }

    public bool Equals(FirmwareVersion? other) => other is not null && CompareTo(other) == 0;
    public override bool Equals(object? obj) => obj is FirmwareVersion v && Equals(v);
    /// <summary>
    /// Uses the same patch normalisation as CompareTo and leaves out Build, so equal versions hash
    /// alike.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Major, Minor, Math.Max(Patch, 0), PreRelease);

    public static bool operator ==(FirmwareVersion? a, FirmwareVersion? b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(FirmwareVersion? a, FirmwareVersion? b) => !(a == b);
    public static bool operator <(FirmwareVersion? a, FirmwareVersion? b) => Compare(a, b) < 0;
    public static bool operator >(FirmwareVersion? a, FirmwareVersion? b) => Compare(a, b) > 0;
    public static bool operator <=(FirmwareVersion? a, FirmwareVersion? b) => Compare(a, b) <= 0;
    public static bool operator >=(FirmwareVersion? a, FirmwareVersion? b) => Compare(a, b) >= 0;
    /// <summary>
    /// Null sorts below any version, and two nulls are equal.
    /// </summary>
    private static int Compare(FirmwareVersion? a, FirmwareVersion? b) => a is null ? (b is null ? 0 : -1) : a.CompareTo(b);

    public override string ToString()
    {
        var s = Patch >= 0 ? $"{Major}.{Minor}.{Patch}" : $"{Major}.{Minor}";
        if (IsPreRelease) s += "-" + PreRelease;
        if (Build.Length > 0) s += "+" + Build;
        return s;
    }
}
