// Stands in for a controller: the firmware's side of the host protocol (ASCII *IDN? and DIAG:CBOR, then CBOR maps).
using System.Formats.Cbor;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using BeldaVan;
using Generated;
using TS200Security;

namespace ControllerDevice;

/// <summary>
/// One controller: takes the bytes the host sends and returns its replies. It starts in ASCII mode; "DIAG:CBOR"
/// switches it to CBOR mode, "*IDN?" back to ASCII. In CBOR mode each request is a map {cmd, ...}; each reply a
/// map {status, cmd, ...} (status 0 ok; -2 busy, -4 syntax, -5 out of range, -6 access, -7 not implemented).
/// </summary>
internal sealed class Controller
{
    /// <summary>
    /// Every token this stub grants lasts a fixed 300 seconds, and that number is also sent back as
    /// "t" in the 209 reply.
    /// </summary>
    private const int TokenSeconds = 300;

    private readonly Options _options;
    private readonly Product _product;
    private readonly IKeyAlgorithm _algorithm;
    private readonly List<byte> _pending = new();
    private bool _cborMode;
    private byte[]? _seed;
    private int _seedLevel;
    private byte[]? _token;
    private DateTime _tokenExpires;
    private long _rtcOffset;
    private long _rtcHour, _rtcMinute;

    public Controller(Options options)
    {
        _options = options;
        _product = options.Platform.CreateProductInstance(options.Product);
        // The header's compileTime is the moment this object is constructed, not a build time.
        Flash = new Flash(options.HeaderAddress, new List<(string, object)>
        {
            ("version", options.FirmwareText), ("Manufacturer", options.Manufacturer), ("Platform", (ulong)options.Platform),
            ("app", "MiniApp"), ("compileTime", (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds())
        });
        Database = new Database(_product, options.Version);
        _algorithm = options.UsbVersion >= new Version(2, 1) ? new Miniv2KeyAlgorithm() : new Ts200SecurityOrig();
    }

    public Flash Flash { get; }

    public Database Database { get; private set; }

    /// <summary>Set when the controller has been told to enter DFU mode: it leaves the serial port.</summary>
    public bool DfuRequested { get; private set; }

    /// <summary>
    /// After DFU the controller starts again from its flash: ASCII mode, no access granted, the firmware version of
    /// the header now in flash (the database follows it when it is a version of the product).
    /// </summary>
    public void Restart()
    {
        DfuRequested = false;
        _cborMode = false;
        _pending.Clear();
        _token = null;
        _seed = null;
        if (Flash.ReadHeader()?.GetValueOrDefault("version") is string text &&
            FirmwareVersion.TryParse(text, true, out var version))
        {
            var known = _product.AvailableVersions.FirstOrDefault(v => v == version);
            if (known != null)
                Database = new Database(_product, known, Database);
        }
    }

    public List<byte[]> Receive(byte[] data)
    {
        var replies = new List<byte[]>();
        _pending.AddRange(data);
        while (_pending.Count > 0 && !DfuRequested)
        {
            if (_cborMode && _pending[0] is >= 0xA0 and <= 0xBF)
            {
                var end = Cbor.ItemEnd(_pending, 0);
                if (end == -1)
                    break;
                if (end == -2)
                {
                    _pending.RemoveAt(0);
                    replies.Add(Reply(-4, null));
                    continue;
                }
                var frame = _pending.GetRange(0, end).ToArray();
                _pending.RemoveRange(0, end);
                replies.Add(Request(frame));
            }
            else
            {
                var lineEnd = _pending.IndexOf((byte)'\n');
                if (lineEnd == -1)
                    break;
                var line = Encoding.ASCII.GetString(_pending.GetRange(0, lineEnd).ToArray()).Trim();
                _pending.RemoveRange(0, lineEnd + 1);
                var answer = Ascii(line);
                if (answer != null)
                    replies.Add(Encoding.ASCII.GetBytes(answer + "\r\n"));
            }
        }
        return replies;
    }

    private string? Ascii(string line)
    {
        if (line.Equals("*IDN?", StringComparison.OrdinalIgnoreCase))
        {
            _cborMode = false;
            return $"{_options.Manufacturer},{(int)_options.Platform}_{(int)_options.Product},{_options.Serial}," +
                   $"{FirmwareText()}_{_options.UsbVersion.Major}.{_options.UsbVersion.Minor}";
        }
        if (line.Equals("DIAG:CBOR", StringComparison.OrdinalIgnoreCase))
        {
            _cborMode = true;
            return "CBOR";
        }
        return null;
    }

    /// <summary>The firmware version as the IDN reply gives it (major.minor.patch[-pre]), from the header in flash.</summary>
    private string FirmwareText()
    {
        var text = Flash.ReadHeader()?.GetValueOrDefault("version") as string ?? "0.0.0";
        return FirmwareVersion.TryParse(text, true, out var v)
            ? $"{v.Major}.{v.Minor}.{Math.Max(v.Patch, 0)}{(v.IsPreRelease ? "-" + v.PreRelease : "")}"
            : text;
    }

    private byte[] Request(byte[] frame)
    {
        Dictionary<string, object> request;
        try
        {
            request = (Dictionary<string, object>)Cbor.Read(new CborReader(frame, CborConformanceMode.Lax));
        }
        catch (Exception e) when (e is CborContentException or InvalidOperationException or InvalidCastException)
        {
            return Reply(-4, null);
        }

        if (request.GetValueOrDefault("cmd") is not ulong cmd)
            return Reply(-4, null);
        // Busy (-2) replies come only when the options hand one out, so they are simulated rather
        // than caused by work in progress.
        if (_options.TakeBusy())
            return Reply(-2, cmd);
        if (request.TryGetValue("token", out var token) && !TokenValid(token))
            return Reply(-6, cmd);

        try
        {
            return cmd switch
            {
                0 => ReadDatabase(request),
                1 => ReadProperties(request),
                3 => Reply(0, 3, ("time", (ulong)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() + _rtcOffset)), ("lhr", _rtcHour), ("lmin", _rtcMinute)),
                4 => Reply(0, 4, ("data", Cbor.Encode(new List<(string, object)> { ("pid", (ulong)_options.Product), ("sn", _options.Serial) }))),
                8 => ReadHeader(request),
                16 => WriteDatabase(request),
                19 => WriteRtc(request),
                152 => EnterDfu(),
                208 => ElevateRequest(request),
                209 => ElevateChallenge(request),
                221 => EndElevatedAccess(),
                _ => Reply(-7, cmd)
            };
        }
        catch (Exception e) when (e is InvalidCastException or NullReferenceException or KeyNotFoundException or OverflowException)
        {
            return Reply(-4, cmd);
        }
    }

    private byte[] ReadDatabase(Dictionary<string, object> request)
    {
        var ids = ((List<object>)request["ids"]).Select(i => System.Convert.ToInt32(i)).ToList();
        if (ids.Any(id => !Database.Contains(id)))
            return Reply(-5, 0);
        return Reply(0, 0, ("data", ids.Select(id => (object)new List<(string, object)> { ("id", (ulong)id), ("data", Database.Read(id)) }).ToList()));
    }

    private byte[] ReadProperties(Dictionary<string, object> request)
    {
        var ids = ((List<object>)request["ids"]).Select(i => System.Convert.ToInt32(i)).ToList();
        if (ids.Any(id => !Database.Contains(id)))
            return Reply(-5, 1);
        return Reply(0, 1, ("data", ids.Select(id => (object)Database.Properties(id)).ToList()));
    }

    /// <summary>Writes every item of the request, or none when one has an unknown id (-5) or a value of the wrong kind (-4).</summary>
    private byte[] WriteDatabase(Dictionary<string, object> request)
    {
        var writes = new List<(int, object)>();
        foreach (Dictionary<string, object> item in (List<object>)request["data"])
        {
            var id = System.Convert.ToInt32(item["id"]);
            if (!Database.Contains(id))
                return Reply(-5, 16);
            var value = Database.Convert(id, item["v"]);
            if (value == null)
                return Reply(-4, 16);
            writes.Add((id, value));
        }
        foreach (var (id, value) in writes)
            Database.Write(id, value);
        return Reply(0, 16);
    }

    private byte[] ReadHeader(Dictionary<string, object> request)
    {
        var source = System.Convert.ToInt32(request["source"]);
        var header = source switch
        {
            0 => Flash.ReadHeader()?.Select(kv => (kv.Key, kv.Value)).ToList(),
            1 => new List<(string, object)> { ("version", _options.BootloaderVersion), ("Manufacturer", _options.Manufacturer), ("Platform", (ulong)_options.Platform), ("app", "MiniBoot") },
            2 => new List<(string, object)> { ("version", _options.BootloaderVersion), ("Manufacturer", _options.Manufacturer), ("Platform", (ulong)_options.Platform), ("app", "MiniRecovery") },
            _ => null
        };
        if (header == null)
            return Reply(source is >= 0 and <= 2 ? -1 : -5, 8);
        return Reply(0, 8, ("data", header));
    }

    private byte[] WriteRtc(Dictionary<string, object> request)
    {
        _rtcOffset = System.Convert.ToInt64(request["time"]) - DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        _rtcHour = System.Convert.ToInt64(request["lhr"]);
        _rtcMinute = System.Convert.ToInt64(request["lmin"]);
        return Reply(0, 19);
    }

    private byte[] EnterDfu()
    {
        DfuRequested = true;
        return Reply(2, 152);
    }

    private byte[] ElevateRequest(Dictionary<string, object> request)
    {
        _seedLevel = System.Convert.ToInt32(request["id"]);
        _seed = RandomNumberGenerator.GetBytes(8);
        return Reply(0, 208, ("id", (ulong)_seedLevel), ("data", _seed));
    }

    /// <summary>Grants the level asked in 208 when the key is the one the algorithm makes from the seed and the level's password.</summary>
    private byte[] ElevateChallenge(Dictionary<string, object> request)
    {
        var level = System.Convert.ToInt32(request["id"]);
        var key = request["key"] as byte[];
        var seed = _seed;
        _seed = null;
        if (seed == null || level != _seedLevel || key == null ||
            !key.AsSpan().SequenceEqual(_algorithm.GenerateKey(seed, _options.Password)))
            return Reply(-6, 209);
        _token = RandomNumberGenerator.GetBytes(8);
        _tokenExpires = DateTime.UtcNow.AddSeconds(TokenSeconds);
        return Reply(0, 209, ("id", (ulong)level), ("t", (ulong)TokenSeconds), ("token", _token));
    }

    private byte[] EndElevatedAccess()
    {
        if (_token == null)
            return Reply(-6, 221);
        _token = null;
        return Reply(0, 221);
    }

    /// <summary>A request's token (an array of byte values) must be the one granted and not expired.</summary>
    private bool TokenValid(object token)
    {
        return _token != null && DateTime.UtcNow < _tokenExpires && token is List<object> list &&
               list.Select(b => System.Convert.ToByte(b, CultureInfo.InvariantCulture)).SequenceEqual(_token);
    }

    private static byte[] Reply(long status, ulong? cmd, params (string, object)[] items)
    {
        var map = new List<(string, object)> { ("status", status) };
        if (cmd.HasValue)
            map.Add(("cmd", cmd.Value));
        map.AddRange(items);
        return Cbor.Encode(map);
    }
}
