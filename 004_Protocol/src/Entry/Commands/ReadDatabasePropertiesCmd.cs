using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;
using System.Text.Json;

namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// Reads the properties of database items: JSON {"cmd": 1, "ids": [..]}.
    /// </summary>
    public class ReadDatabasePropertiesCmd : ICmd, ISecurityTokenReceiver
    {
        private readonly string _json;
        private ISecurityAccess _security;
        private IResponse? _msgResp;

        public ReadDatabasePropertiesCmd(string json)
        {
            _json = json;
            _security = new DefaultSecurityAccess();
        }

        public DeviceMode Mode => DeviceMode.CBOR;

        public int CmdId => (int)DevCmd.ReadDatabaseProperties;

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

                writer.WriteTextString("ids");
                var ids = JsonDocument.Parse(_json).RootElement.GetProperty("ids");
                writer.WriteStartArray(ids.GetArrayLength());
                foreach (var id in ids.EnumerateArray())
                {
                    writer.WriteInt32(id.GetInt32());
                }
                writer.WriteEndArray();
                writer.WriteEndMap();
                yield return (writer.Encode(), CmdRespFilter.Create(deviceObs, CmdId));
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
