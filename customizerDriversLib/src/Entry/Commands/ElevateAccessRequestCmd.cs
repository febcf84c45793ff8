/*
 * Builds a two-entry CBOR map holding the command number and the requested access level. Execute
 * yields it once with a response filter for the same command id, and the response the caller later
 * stores through SetResponse is kept for GetResult.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands
{
    public class ElevateAccessRequestCmd : ICmd
    {
        private readonly int _accessLevel;
        private IResponse? _msgResp;

        public ElevateAccessRequestCmd(int accessLevel)
        {
            _accessLevel = accessLevel;
        }

        public DeviceMode Mode => DeviceMode.CBOR;

        /// <summary>
        /// The encoded "cmd" value and the response filter both use this id, so a reply is matched
        /// by the same number that was sent.
        /// </summary>
        public int CmdId => (int)DevCmd.ElevateAccessRequestResp;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {
            var writer = new CborWriter(CborConformanceMode.Strict);
            writer.WriteStartMap(2);
            writer.WriteTextString("cmd");
            writer.WriteUInt32((uint)DevCmd.ElevateAccessRequestResp);
            writer.WriteTextString("id");
            writer.WriteUInt32((uint)_accessLevel);
            writer.WriteEndMap();
            var cbor = writer.Encode();
            yield return (cbor, CmdRespFilter.Create(deviceObs, CmdId));
        }

        public void SetResponse(IResponse response)
        {
            // A null response throws instead of being stored, so GetResult returns null only while
            // no reply has been set.
            _msgResp = response ?? throw new ArgumentNullException(nameof(response));
        }

        public IResponse? GetResult()
        {
            return _msgResp;
        }
    }
}
