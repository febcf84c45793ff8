/*
 * Decides whether a Windows device interface path belongs to a USB device with a given vendor ID
 * and, optionally, a given product ID. It also reports the COM-port interface class GUID that the
 * search should use.
 */
using System;
using System.Globalization;
using System.Linq;
using customizerDriversLib.Interop.Windows.Win32;

namespace customizerDriversLib.Interop.Windows
{
	public class ComPortUsbDeviceFinderWindows : IUsbDeviceFinderWin
	{
		private readonly int _vid;
		private readonly int? _pid;
		private readonly Guid _guid = DeviceInterfaceGuids.ComPort;

		public ComPortUsbDeviceFinderWindows( int vid )
		{
			this._vid = vid;
		}

		public ComPortUsbDeviceFinderWindows( int vid, int? pid )
		{
			this._vid = vid;
			this._pid = pid;
		}

		public Guid ClassGuid
		{
			get
			{
				return this._guid;
			}
		}

		public bool Match( string deviceInterfacePath )
		{
			bool result = true;
			// IDs are formatted as four uppercase hex digits and matched as substrings, ignoring
			// case. For example, vid 0x2341 looks for "VID_2341" anywhere in the path.
			if ( !deviceInterfacePath.ToUpperInvariant().Contains( "VID_" + this._vid.ToString( "X4", CultureInfo.InvariantCulture ).ToUpperInvariant() ) )
			{
				result = false;
			}
			// With no product ID, any product from the vendor matches.
			if ( this._pid != null )
			{
				if ( !deviceInterfacePath.ToUpperInvariant().Contains( "PID_" + this._pid.Value.ToString( "X4", CultureInfo.InvariantCulture ).ToUpperInvariant() ) )
				{
					result = false;
				}
			}
			return result;
		}
	}
}
