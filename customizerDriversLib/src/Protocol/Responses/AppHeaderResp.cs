/*
 * A header response that adds nothing to HeaderResp; it forwards the manufacturer, platform,
 * version and raw message to the base constructor.
 */
using customizerDriversLib.Protocol.Responses.Cbor.Headers;
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses
{
    public class AppHeaderResp : HeaderResp
    {
        public AppHeaderResp(string manufacturer, int platform, string version, Dictionary<string, object> msg) : base(manufacturer, platform, version, msg) { }
    }
}
