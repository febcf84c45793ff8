/*
 * Builds a CBOR read request from a JSON string that lists parameter ids under "ids". Execute
 * first asks the current ISecurityAccess for authentication; on failure it yields nothing and
 * stores an AuthenticationErrorResp. Otherwise it writes the command number, an optional token and
 * the id array into one map, and yields it with a response filter for command 0. UpdateSecurity
 * replaces the access object used by later calls.
 */
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using customizerDriversLib.Security;
using customizerDriversLib.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Formats.Cbor;

namespace customizerDriversLib.Entry.Commands
{
    public class ReadCmd : ICmd, ISecurityTokenReceiver
    {
        private readonly string _json;
        private ISecurityAccess _security;
        private IResponse? _msgResp;


        /// <summary>
        /// The JSON is only stored here and is parsed on each Execute, so malformed input surfaces
        /// then rather than at construction.
        /// </summary>
        public ReadCmd(String json)
        {
            _json = json;
            _security = new DefaultSecurityAccess();
        }

        public DeviceMode Mode => DeviceMode.CBOR;
        
        public int CmdId => 0;

        public IEnumerable<(byte[], IObservable<IResponse>)> Execute(IObservable<IResponse> deviceObs)
        {

            if (!_security.GetAuthentication(out var token))
            {
                _msgResp = new AuthenticationErrorResp(CmdId, Protocol.Responses.Errors.ResponseError.NotAuthenticated);
            }
            else
            {
                // "cmd" and "ids" always take two entries and a token adds a third, which presumes
                // that GetToken returns true just when IsRequired is true.
                var size = 2;
                if (token!.IsRequired)
                    size += 1;

                var writer = new CborWriter(CborConformanceMode.Strict);
                writer.WriteStartMap(size);
                writer.WriteTextString("cmd");
                writer.WriteUInt32((uint)CmdId);

                if(token!.GetToken(out var tokenArray))
                {
                    writer.WriteTextString("token");
                    writer.WriteStartArray(tokenArray!.Length);
                    foreach(var t in tokenArray)
                    {
                        writer.WriteUInt32(t);
                    }
                    writer.WriteEndArray();
                }

                //Gets all the parameter ids for the read command to get a configuration
                var paramArray = CreateCborForIds(GetDatabaseIds());
                writer.WriteTextString("ids");
                writer.WriteEncodedValue(paramArray);
                writer.WriteEndMap();
                var cbor = writer.Encode();
                yield return (cbor, CmdRespFilter.Create(deviceObs, CmdId));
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

        /// <summary>
        /// Reads the "ids" array in order. A missing property throws KeyNotFoundException and a
        /// non-integer element makes GetInt32 throw, so Execute fails partway through building the
        /// message.
        /// </summary>
        private List<int> GetDatabaseIds()
        {
            List<int> ids = new List<int>();

            var root = JsonDocument.Parse(_json).RootElement;

            var idsProp = root.GetProperty("ids");

            foreach (var idProp in idsProp.EnumerateArray())
            {
                int writeValue = idProp.GetInt32();
                ids.Add(writeValue);
            }

            return ids;
        }


        /// <summary>
        /// Encodes the ids as a definite-length CBOR array of signed integers; for example, [3, 7]
        /// becomes a two-element array. An empty list gives an empty array rather than omitting
        /// "ids".
        /// </summary>
        private byte[] CreateCborForIds(List<int> ids)
        {
            var intWriter = new CborWriter(CborConformanceMode.Strict);

            intWriter.WriteStartArray(ids.Count);
            foreach (var id in ids)
            {
                intWriter.WriteInt32(id);
            }
            intWriter.WriteEndArray();

            return intWriter.Encode();
        }

        public void UpdateSecurity(ISecurityAccess auth)
        {
            _security = auth;
        }
    }

}
