/*
 * Builds the command that asks the device to enter DFU, adding a security token when the current
 * ISecurityAccess supplies one. A DefaultSecurityAccess is used until UpdateSecurity swaps in
 * another access object for later Execute calls. If authentication fails, Execute yields nothing
 * and stores an AuthenticationErrorResp as the result instead.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands
{
    public class EnterDfuCmd : ICmd, ISecurityTokenReceiver
    {

        private ISecurityAccess _security;
        private IResponse? _msgResp;

        public EnterDfuCmd()
        {
            _security = new DefaultSecurityAccess();
        }

        public DeviceMode Mode => DeviceMode.CBOR;

        public int CmdId => (int)DevCmd.EnterDfu;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            // On failure the iterator ends with no message, so the caller has nothing to send and
            // reads the error from GetResult.
            if (!_security.GetAuthentication(out var token))
            {
                _msgResp = new AuthenticationErrorResp(CmdId, Protocol.Responses.Errors.ResponseError.NotAuthenticated);
            }
            else
            {

                // The two base entries are "cmd" and "type", and a token adds a third. The count
                // therefore assumes that GetToken succeeds exactly when IsRequired is true.
                var size = 2;
                if (token!.IsRequired)
                    size += 1;

                var writer = new CborWriter(CborConformanceMode.Strict);
                writer.WriteStartMap(size);
                writer.WriteTextString("cmd");
                writer.WriteUInt32((uint)CmdId);

                if (token!.GetToken(out var tokenArray))
                {
                    writer.WriteTextString("token");
                    writer.WriteStartArray(tokenArray!.Length);
                    foreach (var t in tokenArray)
                    {
                        writer.WriteUInt32(t);
                    }
                    writer.WriteEndArray();
                }
                writer.WriteTextString("type");
                writer.WriteUInt32(1);
                writer.WriteEndMap();
                var cbor = writer.Encode();
                // Unlike CmdRespFilter, this filter passes only matching command ids, not
                // Terminate or Detached connection responses.
                yield return (cbor, deviceObs.Where(r => r.CmdId == CmdId));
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
