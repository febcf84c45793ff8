/*
 * Describes items of a firmware-update menu. One constructor builds a browse item with no file
 * path or platform, and the other builds an item bound to a platform and a file path. The
 * separator class holds no data.
 */
using Generated;

namespace Customizer.ViewModels.Home;

public class FirmwareUpdateMenuItem
{
    public string Content { get; }
    public string? FilePath { get; }
    public bool IsBrowse { get; }
    public int DeviceId { get; }

    public Platform? Platform => platform;

    /// <summary>
    /// IsBrowse is true only for items built here, and both FilePath and Platform stay null.
    /// </summary>
    public FirmwareUpdateMenuItem(int deviceId, string content)
    {
        Content = content;
        FilePath = null;
        DeviceId = deviceId;
        IsBrowse = true;
        platform = null;
    }

    public FirmwareUpdateMenuItem(Platform platform, int deviceId, string content, string? filePath)
    {
        this.platform = platform;
        Content = content;
        FilePath = filePath;
        DeviceId = deviceId;
        IsBrowse = false;
    }

    private readonly Platform? platform;
}

public class FirmwareUpdateMenuSeparator
{
}
