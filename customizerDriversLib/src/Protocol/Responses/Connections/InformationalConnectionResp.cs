/*
 * Connection response that passes device information along with Informational status and no
 * command. It always reports no error and an empty JSON result, leaving all details in DeviceInfo.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses.Connections
{
	public class InformationalConnectionResp : IConnectionResp
	{
		private readonly IDeviceInfo _deviceInfo;

		public InformationalConnectionResp( IDeviceInfo deviceInfo )
		{
			_deviceInfo = deviceInfo;
		}

		public ConnectionStatusType ConnectionStatus => ConnectionStatusType.Informational;

		public IDeviceInfo DeviceInfo => _deviceInfo;

		public ResponseType RType => ResponseType.connection;

		public int? CmdId => null;

		public ResponseError Error => ResponseError.NoError;

		public string Result => "{}";

		public override string ToString()
		{
			// The Info part relies on the device information's own ToString.
			return $"{nameof( InformationalConnectionResp )} <Status: {this.ConnectionStatus}, Info: {this._deviceInfo}>";
		}
	}
}
