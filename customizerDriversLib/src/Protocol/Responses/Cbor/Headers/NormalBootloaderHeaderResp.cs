/*
 * HeaderResp subtype the factory builds when app is "MiniBoot"; it adds no members, so only its
 * type distinguishes it.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace customizerDriversLib.Protocol.Responses.Cbor.Headers
{
	public class NormalBootloaderHeaderResp : HeaderResp
	{
		public NormalBootloaderHeaderResp( string manufacturer, int platform, string version, Dictionary<string, object> msg ) :
			base( manufacturer, platform, version, msg )
		{

		}
	}
}
