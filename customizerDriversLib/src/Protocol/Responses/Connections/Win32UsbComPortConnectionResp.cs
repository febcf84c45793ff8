/*
 * Connection response that pairs a caller-chosen status with a Win32DriverInfo, which it exposes
 * as DeviceInfo. It carries no command and no error, and its JSON result is empty.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Interop.Windows;
using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses.Connections
{
	public class Win32UsbComPortConnectionResp : IConnectionResp
	{
		private readonly ConnectionStatusType _status;
		private readonly Win32DriverInfo _driverInfo;

		public Win32UsbComPortConnectionResp(ConnectionStatusType status, Win32DriverInfo info)
		{
			_status = status;
			_driverInfo = info;
		}

		public ConnectionStatusType ConnectionStatus => _status;

		public IDeviceInfo DeviceInfo => _driverInfo;

		public ResponseType RType => ResponseType.connection;

		public int? CmdId => null;

		public ResponseError Error => ResponseError.NoError;

		public string Result => "{}";

		public override string ToString()
		{
			// Reads DeviceId from the driver information, so it needs the info passed to the
			// constructor to be non-null.
			return $"{nameof( Win32UsbComPortConnectionResp )} <Status: {this._status}, DeviceId: {_driverInfo.DeviceId} >";
		}
	}
}
