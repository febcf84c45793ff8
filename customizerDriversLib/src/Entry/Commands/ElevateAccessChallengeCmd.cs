/*
 * Encodes an access level and a key as a three-entry CBOR map. Execute yields that map once,
 * paired with a response filter for the same command id, and the caller stores the reply through
 * SetResponse. GetResult returns null until a reply is stored.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands
{
    public class ElevateAccessChallengeCmd : ICmd
    {
        private readonly int _accessLevel;
        private readonly byte[] _key;
        private IResponse? _msgResp;

        public ElevateAccessChallengeCmd(int accessLevel, byte[] key)
        {
            _accessLevel = accessLevel;
            _key = key;
        }

        public DeviceMode Mode => DeviceMode.CBOR;
        public int CmdId => (int)DevCmd.ElevateAccessChallengeResp;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            var writer = new CborWriter(CborConformanceMode.Strict);
            // A definite-length map needs exactly three key/value pairs before WriteEndMap: cmd,
            // id and key.
            writer.WriteStartMap(3);
            writer.WriteTextString("cmd");
            writer.WriteUInt32((uint)DevCmd.ElevateAccessChallengeResp);
            writer.WriteTextString("id");
            // The int is cast to uint unchecked, so a negative level such as -1 is sent as
            // 4294967295.
            writer.WriteUInt32((uint)_accessLevel);
            writer.WriteTextString("key");
            // The key is first encoded as a standalone CBOR byte string and then spliced in as a
            // ready-made value. An empty array becomes a zero-length byte string.
            writer.WriteEncodedValue(CreateCborForKeyValue(_key));
            writer.WriteEndMap();
            var cbor = writer.Encode();
            yield return (cbor, CmdRespFilter.Create(deviceObs, CmdId));
        }

        public void SetResponse(IResponse response)
        {
            _msgResp = response ?? throw new ArgumentNullException(nameof(response));
        }

        public IResponse? GetResult()
        {
            return _msgResp;
        }


        private byte[] CreateCborForKeyValue(byte[] key)
        {
            var keyWriter = new CborWriter(CborConformanceMode.Strict);
            keyWriter.WriteByteString(key);
            return keyWriter.Encode();

        }
    }
}
