/*
 * HeaderResp subtype the factory builds when app is "MiniRecovery"; it adds no members, only a
 * distinct type.
 */
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Cbor.Headers
{
	public class RecoveryBootloaderHeaderResp : HeaderResp
	{
		public RecoveryBootloaderHeaderResp( string manufacturer, int platform, string version, Dictionary<string, object> msg ) :
			base( manufacturer, platform, version, msg )
		{

		}
	}
}
