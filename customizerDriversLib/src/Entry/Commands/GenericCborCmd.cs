/*
 * Sends caller-supplied CBOR for any command id, given either as raw bytes or as a string
 * converted by StrUtil. When the security object yields a token, Execute inserts a "token" entry
 * into the top-level map before sending. If authentication fails, Execute yields nothing and
 * stores an AuthenticationErrorResp. UpdateSecurity replaces the access object used by the next
 * Execute.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using customizerDriversLib.Utility;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands
{
    public class GenericCborCmd : ICmd, ISecurityTokenReceiver
    {
        private byte[] _data;
        private readonly int _cmd;
        private ISecurityAccess _security;
        private IResponse? _msgResp;

        public GenericCborCmd(int command, byte[] cbor)
        {
            _cmd = command;
            _data = cbor;
            _security = new DefaultSecurityAccess();
        }

        public GenericCborCmd(int command, string cbor)
        {
            _cmd = command;
            _data = StrUtil.StringToByteArray(cbor);
            _security = new DefaultSecurityAccess();
        }

        public DeviceMode Mode => DeviceMode.CBOR;

        public int CmdId => _cmd;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            if(!_security.GetAuthentication(out var token))
            {
                _msgResp = new AuthenticationErrorResp(CmdId, Protocol.Responses.Errors.ResponseError.NotAuthenticated);
                
            }
            else
            {
                if (token!.GetToken(out var command))
                {
                    var reader = new CborReader(_data, CborConformanceMode.Strict);
                    // ReadStartMap throws if the data does not start with a map. An
                    // indefinite-length map returns null and its data is sent unchanged.
                    int? mapSize = reader.ReadStartMap();
                    if (mapSize != null &&
                        mapSize < 8)
                    {
                        // For a CBOR map with fewer than 24 entries, the header is the single byte
                        // 0xA0 plus the count, so rewriting it adds one entry: a map of 2 (0xA2)
                        // becomes 0xA3. With mapSize below 8, the new count stays under 24, so the
                        // one-byte form still holds.
                        _data[0] = (byte)(0xA0 + mapSize + 1);
                        var writer = new CborWriter(CborConformanceMode.Strict, allowMultipleRootLevelValues: true);
                        writer.WriteTextString("token");
                        writer.WriteStartArray(command!.Length);
                        foreach (var c in command)
                        {
                            writer.WriteUInt32(c);
                        }
                        writer.WriteEndArray();
                        var cborToken = writer.Encode();
                        // The token key and array are appended after the last original entry. This
                        // is valid because a definite-length map has no terminator and the header
                        // now counts the extra pair.
                        _data = BufferUtil.Combine(_data, cborToken);

                    }
                }

                yield return (_data, CmdRespFilter.Create(deviceObs, CmdId));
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
