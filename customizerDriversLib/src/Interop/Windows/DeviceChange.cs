/*
 * Immutable value holding one device-change notification: the device path, the kind of change and
 * a message ID, all exposed read-only.
 */
using System;

namespace customizerDriversLib.Interop.Windows
{
	public readonly struct DeviceChange
	{
		private readonly int _msgId;
		private readonly string _devicePath;
		private readonly DeviceChangeType _type;

		public DeviceChange(string devicePath, DeviceChangeType type, int msgId)
		{
			this._devicePath = devicePath;
			this._type = type;
			this._msgId = msgId;
		}

		public int Id => _msgId;

		public string DevicePath => this._devicePath;

		public DeviceChangeType Type => this._type;
	}
}
