using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands.Cbor.Factory
{
    /// <summary>
    /// Sets the device clock: {cmd: 19, time: unix seconds, lhr: local offset hours, lmin: local offset minutes}.
    /// </summary>
    public class WriteRtcTimeCmd : ICmd, ISecurityTokenReceiver
    {
        private readonly long _unixTime;
        private readonly int _hour;
        private readonly int _minute;
        private ISecurityAccess _security;
        private IResponse? _msgResp;

        public WriteRtcTimeCmd(long unixTime, int hour, int minute)
        {
            _unixTime = unixTime;
            _hour = hour;
            _minute = minute;
            _security = new DefaultSecurityAccess();
        }

        public DeviceMode Mode => DeviceMode.CBOR;

        public int CmdId => 19;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            if (!_security.GetAuthentication(out var token))
            {
                _msgResp = new AuthenticationErrorResp(CmdId, Protocol.Responses.Errors.ResponseError.NotAuthenticated);
            }
            else
            {
                var writer = new CborWriter(CborConformanceMode.Strict);
                writer.WriteStartMap(token!.IsRequired ? 5 : 4);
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

                writer.WriteTextString("time");
                writer.WriteInt64(_unixTime);
                writer.WriteTextString("lhr");
                writer.WriteInt32(_hour);
                writer.WriteTextString("lmin");
                writer.WriteInt32(_minute);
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
