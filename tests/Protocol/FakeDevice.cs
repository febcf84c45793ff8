/*
 * Plays the device behind the driver's IBuffer, so the real CBorProt framing and Device logic run
 * without hardware. A reply function built by Protocol sees each written request. It answers the
 * ASCII identification and mode commands itself and passes CBOR maps to a test handler, which
 * usually answers with Reply. WriteAsync pushes that answer into a published subject that the
 * protocol layer reads. Attach wires buffer, protocol and device in the order these observables
 * need.
 */
using System.Formats.Cbor;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using customizerDriversLib.Buffer;
using customizerDriversLib.Cbor;
using customizerDriversLib.Entry;
using customizerDriversLib.Interop.Windows;
using customizerDriversLib.Protocol;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Tasks;

namespace Customizer.Tests.Protocol;

/// <summary>
/// An in-memory IBuffer: each write is answered by a reply function (the device side), whose bytes come back
/// in two chunks so that the framing has to join them.
/// </summary>
public sealed class FakeDevice : IBuffer
{
    private readonly Subject<byte[]> _raw = new();
    private readonly Subject<IResponse> _comms = new();
    private readonly IConnectableObservable<byte[]> _rawObs;
    private readonly IConnectableObservable<IResponse> _commsObs;
    private readonly Func<byte[], byte[]?> _reply;

    public FakeDevice(Func<byte[], byte[]?> reply)
    {
        _reply = reply;
        // Publish forwards nothing until Connect is called. Attach calls Connect only after the
        // protocol layer has subscribed.
        _rawObs = _raw.Publish();
        _commsObs = _comms.Publish();
    }

    public (IConnectableObservable<byte[]> RawData, IConnectableObservable<IResponse> CommsData) GetConnections() => (_rawObs, _commsObs);

    public void Connect()
    {
        _rawObs.Connect();
        _commsObs.Connect();
    }

    public void ConnectionUpdate(IConnectionResp resp) => _comms.OnNext(resp);

    public Task WriteAsync(byte[] data)
    {
        // The answer is computed during the write. Null leaves the device silent, so the request
        // runs into the reply timeout set in Attach.
        var answer = _reply(data);
        if (answer != null)
        {
            // The answer is sent on the thread pool, so it arrives after WriteAsync has returned.
            // It is also split so the framing must join the chunks: a 7-byte answer goes as 3
            // bytes, then 4.
            Task.Run(() =>
            {
                var half = answer.Length / 2;
                _raw.OnNext(answer[..half]);
                _raw.OnNext(answer[half..]);
            });
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds the device as DriverMain does and attaches it with the given USB version.
    /// </summary>
    public static Device Attach(FakeDevice buffer, Version usbVersion)
    {
        var config = new DeviceConfigBuilder().Default().DisableHeartbeat().DisableLossOfComms().SetReplyTimeout(2000).Build();
        var modeObs = new DeviceModeObservable(DeviceMode.ASCII);
        var protoObs = new CBorProt(modeObs.Observer).Start(buffer);
        var device = new Device(buffer, protoObs, modeObs, config, Scheduler.Default);
        buffer.Connect();
        // AttachedNew with this driver info gives the device its port name /dev/null and the USB
        // version passed in.
        device.ConnectionUpdate(new Win32UsbComPortConnectionResp(ConnectionStatusType.AttachedNew,
            new Win32DriverInfo("setting#VID_2695&PID_000A#/dev/null", 1, "/dev/null", 0x2695, 0x000A, usbVersion, null, null, null, DeviceStatus.Ready)));
        return device;
    }

    /// <summary>
    /// The device side of the ASCII commands; a CBOR request goes to the given handler.
    /// </summary>
    public static Func<byte[], byte[]?> Protocol(Func<Dictionary<string, object>, byte[]?> cbor)
    {
        return data =>
        {
            // Initial bytes 0xA0 to 0xB7 are CBOR maps of 0 to 23 entries, so such a request is
            // decoded and handed to the handler. Anything else is read as ASCII text.
            if (data[0] is >= 0xA0 and <= 0xB7)
                return cbor(new CborLib().Process(data));
            var text = Encoding.ASCII.GetString(data);
            if (text.Contains("*IDN?"))
                return Encoding.ASCII.GetBytes("Manuf,3_10,SN123,1.2.3_2.1\r\n");
            if (text.Contains("DIAG:CBOR"))
                return Encoding.ASCII.GetBytes("CBOR\r\n");
            return null;
        };
    }

    /// <summary>
    /// A reply map: {"status": status, "cmd": cmd, ...more}.
    /// </summary>
    public static byte[] Reply(int status, int cmd, params (string Key, object Value)[] more)
    {
        var writer = new CborWriter();
        // The map count covers status and cmd, plus one pair for each extra item.
        writer.WriteStartMap(2 + more.Length);
        writer.WriteTextString("status");
        writer.WriteInt32(status);
        writer.WriteTextString("cmd");
        writer.WriteInt32(cmd);
        foreach (var (key, value) in more)
        {
            writer.WriteTextString(key);
            Write(writer, value);
        }
        writer.WriteEndMap();
        return writer.Encode();
    }

    private static void Write(CborWriter writer, object value)
    {
        switch (value)
        {
            case int i: writer.WriteInt32(i); break;
            case string s: writer.WriteTextString(s); break;
            case byte[] b: writer.WriteByteString(b); break;
        }
    }
}
