using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands
{
    /// <summary>
    /// A CBOR-mode command sent as one map: {"cmd": id, "token": [..] when the access needs one, then the command's fields}.
    /// Without authentication it sends nothing and its result is the authentication error.
    /// </summary>
    public abstract class CborMapCmd : ICmd, ISecurityTokenReceiver
    {
        private ISecurityAccess _security = new DefaultSecurityAccess();
        private IResponse? _msgResp;

        public DeviceMode Mode => DeviceMode.CBOR;

        public abstract int CmdId { get; }

        /// <summary>
        /// How many fields <see cref="WriteFields"/> writes.
        /// </summary>
        protected abstract int FieldCount { get; }

        /// <summary>
        /// Writes the command's own fields (key, value) into the open map.
        /// </summary>
        protected abstract void WriteFields(CborWriter writer);

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            if (!_security.GetAuthentication(out var token))
            {
                _msgResp = new AuthenticationErrorResp(CmdId, Protocol.Responses.Errors.ResponseError.NotAuthenticated);
                yield break;
            }

            var writer = new CborWriter(CborConformanceMode.Strict);
            writer.WriteStartMap(FieldCount + (token!.IsRequired ? 2 : 1));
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

            WriteFields(writer);
            writer.WriteEndMap();
            yield return (writer.Encode(), CmdRespFilter.Create(deviceObs, CmdId));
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
