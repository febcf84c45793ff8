/*
 * Turns a decoded header message into the matching HeaderResp subtype, or null. It reads fields
 * from the top level when "version" is there, otherwise from a nested "data" dictionary. It
 * requires a string version, a string Manufacturer and a UInt32 Platform, picks the subtype from
 * the "app" string, and then lets HeaderResp.Create fill the optional fields.
 */
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Protocol.Responses.Cbor.Headers
{
	public class HeaderRespFactory
	{
		public static IResponse Create( Dictionary<string, object> rawData )
		{
			HeaderResp response = null;

			Dictionary<string, object> dataDict = null;
			if ( rawData.TryGetValue( "version", out Object versionVar1 ) )
			{
				dataDict = rawData;
			}
			else if ( rawData.TryGetValue( "data", out Object dataVar ) )
			{
				if ( dataVar is Dictionary<string, object> dict )
				{
					dataDict = dataVar as Dictionary<string, object>;
				}
			}

			if ( dataDict != null &&
				dataDict.TryGetValue( "version", out Object versionVar ) &&
				dataDict.TryGetValue( "Manufacturer", out Object manVal ) &&
				dataDict.TryGetValue( "Platform", out Object platVal ) )
			{
				if ( versionVar is String versionStr )
				{
					if ( manVal is String manStr )
					{
						// Platform must be exactly UInt32; any other numeric type yields null.
						if ( platVal is UInt32 platUInt32 )
						{
							int platInt = (int)platUInt32;

							string appType = null;
							if ( dataDict.TryGetValue( "app", out Object appVal ) )
							{
								appType = appVal as String;
							}

							switch ( appType )
							{
								// A missing or non-string app is treated as "MiniApp". An
								// unrecognized app name matches no case, so response stays null
								// and null is returned.
								case null:
								case "MiniApp":
									{
										// The full rawData is kept as the message even when the
										// fields came from the nested dictionary.
										response = new AppHeaderResp( manStr, platInt, versionStr, rawData );
										break;
									}
								case "MiniRecovery":
									{
										response = new RecoveryBootloaderHeaderResp( manStr, platInt, versionStr, rawData );
										break;
									}
								case "MiniBoot":
									{
										response = new NormalBootloaderHeaderResp( manStr, platInt, versionStr, rawData );
										break;
									}
							}

							if ( response != null )
							{
								HeaderResp.Create( response, dataDict );
							}
						}
					}
				}
			}
			return response;
		}
	}
}
