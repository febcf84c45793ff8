using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;
using System.Linq;
using System.Text.Json;

namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Writes database items: JSON {"cmd": 16, "data": [{"id": N, "v": value, "t": N, "p": N}, ..]}.
    /// A value is a number, a string, or an array of bytes.
    /// </summary>
    public class WriteCmd : ICmd, ISecurityTokenReceiver
    {
        private readonly string _json;
        private ISecurityAccess _security;
        private IResponse? _msgResp;

        public WriteCmd(string json)
        {
            _json = json;
            _security = new DefaultSecurityAccess();
        }

        public DeviceMode Mode => DeviceMode.CBOR;

        public int CmdId => 16;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            if (!_security.GetAuthentication(out var token))
            {
                _msgResp = new AuthenticationErrorResp(CmdId, Protocol.Responses.Errors.ResponseError.NotAuthenticated);
            }
            else
            {
                var writer = new CborWriter(CborConformanceMode.Strict);
                writer.WriteStartMap(token!.IsRequired ? 3 : 2);
                writer.WriteTextString("cmd");
                writer.WriteUInt32((uint)CmdId);

                if (token.GetToken(out var tokenArray))
                {
                    writer.WriteTextString("token");
                    writer.WriteStartArray(tokenArray!.Length);
                    foreach (var t in tokenArray)
                    {
                        writer.WriteUInt32(t);
                    }
                    writer.WriteEndArray();
                }

                writer.WriteTextString("data");
                var items = JsonDocument.Parse(_json).RootElement.GetProperty("data");
                writer.WriteStartArray(items.GetArrayLength());
                foreach (var item in items.EnumerateArray())
                {
                    var props = item.EnumerateObject().ToList();
                    writer.WriteStartMap(props.Count);
                    foreach (var prop in props)
                    {
                        writer.WriteTextString(prop.Name);
                        WriteValue(writer, prop.Value);
                    }
                    writer.WriteEndMap();
                }
                writer.WriteEndArray();
                writer.WriteEndMap();
                yield return (writer.Encode(), CmdRespFilter.Create(deviceObs, CmdId));
            }
        }

        private static void WriteValue(CborWriter writer, JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String:
                    writer.WriteTextString(value.GetString()!);
                    break;
                case JsonValueKind.Array:
                    writer.WriteByteString(value.EnumerateArray().Select(b => b.GetByte()).ToArray());
                    break;
                default:
                    if (value.TryGetUInt64(out var u))
                        writer.WriteUInt64(u);
                    else if (value.TryGetInt64(out var i))
                        writer.WriteInt64(i);
                    else
                        writer.WriteSingle(value.GetSingle());
                    break;
            }
        }

        public void SetResponse(IResponse response)
        {
            _msgResp = response ?? throw new ArgumentNullException(nameof(response));
        }

        public IResponse? GetResult()
        {
            return _msgResp;
        }

        public void UpdateSecurity(ISecurityAccess auth)
        {
            _security = auth;
        }
    }
}
