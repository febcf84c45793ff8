/*
 * Polls for the serial ports of USB devices, reports each appearance and disappearance as a
 * DeviceChange, and builds connection responses from what it recorded. Every tick of Start runs
 * Scan, which gathers ports from the registry or sysfs plus the environment variable, keeps those
 * a filter matches, and compares them with the ports seen before. _present holds the ports there
 * now, while _seen keeps every port ever found so GetInfo can still describe one after its
 * removal. Both maps and the message counter change only under the lock on _seen.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses.Connections;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reactive.Linq;

namespace customizerDriversLib.Interop.Windows
{
    /// <summary>
    /// Watches the serial ports of USB devices that match the filters and reports each one added or removed.
    /// Ports are found in the USB device tree (Windows: the registry's USB enumeration; Linux: sysfs) and in
    /// the CUSTOMIZER_SERIAL_PORTS environment variable, for ports without a USB descriptor (as a pseudo-terminal):
    /// entries "port,productId,usbVersion[,vendorId]" separated by ';', ids decimal or 0x-hex,
    /// e.g. "/dev/pts/3,0x000A,2.1". An entry without a vendor id takes 0x2695.
    /// </summary>
    public class DeviceFactoryWin32
    {
        public const string SerialPortsVariable = "CUSTOMIZER_SERIAL_PORTS";
        private const int DefaultVendorId = 0x2695;
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);

        private readonly List<IUsbDeviceFinderWin> _finders = new List<IUsbDeviceFinderWin>();
        private readonly Dictionary<string, Found> _present = new Dictionary<string, Found>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Found> _seen = new Dictionary<string, Found>(StringComparer.OrdinalIgnoreCase);
        private int _msgId;

        /// <summary>
        /// Path is built by MakePath and is the key in both maps; Port is the plain port name, such
        /// as COM5 or /dev/ttyACM0.
        /// </summary>
        private record Found(string Path, string Port, int Vid, int Pid, Version? UsbVersion, string? Serial, string? Manufacturer, string? Description);

        public void AddDeviceFilter(int vid, int pid)
        {
            // Filters add up: a port is kept when any filter's Match accepts its path, so with no
            // filter added nothing is ever reported.
            _finders.Add(new ComPortUsbDeviceFinderWindows(vid, pid));
        }

        /// <summary>
        /// Looks for the ports now and then every second.
        /// </summary>
        public IObservable<DeviceChange> Start()
        {
            // Publish().RefCount() gives all subscribers one timer and one scan per tick. Separate
            // scans would share _present and split the Added and Removed changes between
            // subscribers. The timer stops when the last subscriber unsubscribes.
            return Observable.Timer(TimeSpan.Zero, PollInterval).SelectMany(_ => Scan()).Publish().RefCount();
        }

        public IConnectionResp GetInfo(bool knownDevice, DeviceChange deviceChange, int deviceId)
        {
            Found found;
            lock (_seen)
            {
                // A path never produced by a scan throws KeyNotFoundException. A path taken from a
                // DeviceChange is always present, since _seen never drops entries.
                found = _seen[deviceChange.DevicePath];
            }

            var removed = deviceChange.Type == DeviceChangeType.Removed;
            // Removed gives Detached; otherwise the caller's knownDevice chooses Attached over
            // AttachedNew.
            var status = removed ? ConnectionStatusType.Detached :
                knownDevice ? ConnectionStatusType.Attached : ConnectionStatusType.AttachedNew;
            var info = new Win32DriverInfo(found.Path, deviceId, found.Port, found.Vid, found.Pid, found.UsbVersion,
                found.Serial, found.Manufacturer, found.Description, removed ? DeviceStatus.UnAvailable : DeviceStatus.Ready);
            return new Win32UsbComPortConnectionResp(status, info);
        }

        private List<DeviceChange> Scan()
        {
            var changes = new List<DeviceChange>();
            // Grouping by path keeps the first of any duplicates, such as an environment entry
            // given twice.
            var now = FindPorts().Where(f => _finders.Any(m => m.Match(f.Path)))
                .GroupBy(f => f.Path, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
            lock (_seen)
            {
                // Additions are numbered before removals in one scan, so a port whose path changed
                // appears as Added with a lower id than its old path's Removed.
                foreach (var found in now.Where(f => !_present.ContainsKey(f.Path)))
                {
                    _present[found.Path] = found;
                    _seen[found.Path] = found;
                    changes.Add(new DeviceChange(found.Path, DeviceChangeType.Added, ++_msgId));
                }
                // The keys are copied first, because removing from _present while enumerating it
                // would throw.
                foreach (var path in _present.Keys.Where(p => now.All(f => !f.Path.Equals(p, StringComparison.OrdinalIgnoreCase))).ToList())
                {
                    _present.Remove(path);
                    changes.Add(new DeviceChange(path, DeviceChangeType.Removed, ++_msgId));
                }
            }
            return changes;
        }

        private static string MakePath(string source, int vid, int pid, string port)
        {
            // For example, source "usb", vid 0x1234, pid 10 and port "/dev/ttyACM0" give
            // "usb#VID_1234&PID_000A#/dev/ttyACM0"; X4 pads each id to four hex digits.
            return $"{source}#VID_{vid:X4}&PID_{pid:X4}#{port}";
        }

        private static IEnumerable<Found> FindPorts()
        {
            var found = new List<Found>();
            try
            {
                // On other systems only the environment variable supplies ports.
                if (OperatingSystem.IsWindows())
                    found.AddRange(FindWindowsPorts());
                else if (OperatingSystem.IsLinux())
                    found.AddRange(FindLinuxPorts());
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException || e is System.Security.SecurityException)
            {
                // Nothing found this time; the next scan tries again.
            }
            // The variable is read on every scan, even when the platform search failed, so a
            // change to it within this process shows up at the next poll.
            found.AddRange(FindSettingPorts(Environment.GetEnvironmentVariable(SerialPortsVariable)));
            return found;
        }

        private static IEnumerable<Found> FindSettingPorts(string? setting)
        {
            foreach (var entry in (setting ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = entry.Split(',', StringSplitOptions.TrimEntries);
                // An entry is skipped silently unless it has three or four fields, a product id
                // that parses and a version such as "2.1".
                if (parts.Length is 3 or 4 && TryParseId(parts[1], out var pid) && Version.TryParse(parts[2], out var usbVersion))
                {
                    var vid = DefaultVendorId;
                    // A fourth field that fails to parse drops the entry rather than falling back
                    // to the default vendor id.
                    if (parts.Length == 4 && !TryParseId(parts[3], out vid))
                        continue;
                    // Off Windows the port must exist as a file, so an entry for a closed
                    // pseudo-terminal is not reported; on Windows the name is taken as given.
                    if (File.Exists(parts[0]) || OperatingSystem.IsWindows())
                        yield return new Found(MakePath("setting", vid, pid, parts[0]), parts[0], vid, pid, usbVersion, null, null, null);
                }
            }
        }

        private static bool TryParseId(string text, out int id)
        {
            // "0x000A" and "10" both give 10, while a bare "0x" fails.
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.TryParse(text.AsSpan(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id)
                : int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
        }

        /// <summary>
        /// USB serial ports in sysfs: /sys/class/tty/NAME/device leads to the USB interface, whose parent
        /// device holds idVendor, idProduct and bcdDevice (taken as the USB version, BCD "0201" = 2.1).
        /// </summary>
        private static IEnumerable<Found> FindLinuxPorts()
        {
            const string ttyClass = "/sys/class/tty";
            if (!Directory.Exists(ttyClass))
                yield break;
            foreach (var tty in Directory.GetDirectories(ttyClass))
            {
                var deviceLink = Path.Combine(tty, "device");
                if (!Directory.Exists(deviceLink))
                    continue;
                // The link is resolved to its real sysfs location so that walking up parent
                // directories reaches the USB device.
                var dir = new DirectoryInfo(deviceLink).ResolveLinkTarget(true)?.FullName ?? deviceLink;
                // Climbs at most four levels to the first directory holding idVendor; ttys with
                // none within reach are skipped.
                for (var up = 0; up < 4 && dir != null && !File.Exists(Path.Combine(dir, "idVendor")); up++)
                    dir = Path.GetDirectoryName(dir);
                if (dir == null || !File.Exists(Path.Combine(dir, "idVendor")))
                    continue;

                // These files hold hex without a prefix. A malformed value throws FormatException,
                // which ends this scan's platform search inside the catch in FindPorts.
                var vid = int.Parse(ReadSys(dir, "idVendor")!, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var pid = int.Parse(ReadSys(dir, "idProduct")!, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var port = "/dev/" + Path.GetFileName(tty);
                yield return new Found(MakePath("usb", vid, pid, port), port, vid, pid, BcdToVersion(ReadSys(dir, "bcdDevice")),
                    ReadSys(dir, "serial"), ReadSys(dir, "manufacturer"), ReadSys(dir, "product"));
            }
        }

        private static string? ReadSys(string dir, string name)
        {
            var file = Path.Combine(dir, name);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }

        /// <summary>
        /// Each half is read as decimal, so "0201" gives 2.1 and "0110" gives 1.10; text that is
        /// not four characters long gives null.
        /// </summary>
        private static Version? BcdToVersion(string? bcd)
        {
            return bcd is { Length: 4 } && int.TryParse(bcd.AsSpan(0, 2), out var major) && int.TryParse(bcd.AsSpan(2, 2), out var minor)
                ? new Version(major, minor)
                : null;
        }

        /// <summary>
        /// USB serial ports in the registry: Enum\USB\VID_xxxx&amp;PID_yyyy[&amp;MI_nn]\instance holds the
        /// port name (Device Parameters\PortName) and the revision (HardwareID "...&amp;REV_0201").
        /// </summary>
        private static IEnumerable<Found> FindWindowsPorts()
        {
            if (!OperatingSystem.IsWindows())
                yield break;
            // Registry instances whose PortName is not among the ports the system lists now are
            // skipped, so only ports currently present count.
            var present = SerialPort.GetPortNames();
            using var usb = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum\USB");
            if (usb == null)
                yield break;
            foreach (var ids in usb.GetSubKeyNames().Where(n => n.StartsWith("VID_", StringComparison.OrdinalIgnoreCase)))
            {
                // From "VID_1234&PID_000A&MI_00", the first two parts give the ids after their
                // four-letter prefixes, and the MI part is ignored.
                var idParts = ids.Split('&');
                if (idParts.Length < 2 ||
                    !int.TryParse(idParts[0].AsSpan(4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var vid) ||
                    !int.TryParse(idParts[1].AsSpan(4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var pid))
                    continue;
                using var idsKey = usb.OpenSubKey(ids);
                foreach (var instance in idsKey?.GetSubKeyNames() ?? Array.Empty<string>())
                {
                    using var instanceKey = idsKey!.OpenSubKey(instance);
                    using var parameters = instanceKey?.OpenSubKey("Device Parameters");
                    if (parameters?.GetValue("PortName") is not string port || !present.Contains(port, StringComparer.OrdinalIgnoreCase))
                        continue;
                    // Takes the four characters after REV_ in the first hardware id that has one;
                    // for example, "USB\VID_1234&PID_000A&REV_0201" gives "0201" and version 2.1.
                    var revision = (instanceKey!.GetValue("HardwareID") as string[] ?? Array.Empty<string>())
                        .Select(h => h.IndexOf("REV_", StringComparison.OrdinalIgnoreCase) is var i and >= 0 ? h.Substring(i + 4, Math.Min(4, h.Length - i - 4)) : null)
                        .FirstOrDefault(r => r != null);
                    // The instance key name is reported as the serial number.
                    yield return new Found(MakePath(@"USB\" + ids + @"\" + instance, vid, pid, port), port, vid, pid,
                        BcdToVersion(revision), instance, instanceKey.GetValue("Mfg") as string, instanceKey.GetValue("DeviceDesc") as string);
                }
            }
        }
    }
}
