/*
 * Formats a firmware version, appending ".X" when it has no positive patch, no pre-release and no
 * build text.
 */
using Generated;

namespace Customizer.Extensions;

public static class FirmwareVersionExtensions
{
    public static string ToStringWithPatchRange(this FirmwareVersion version)
    {
        if (version.Patch <= 0 && !version.IsPreRelease && string.IsNullOrWhiteSpace(version.Build))
            return $"{version}.X";
        return $"{version}";
    }
}
