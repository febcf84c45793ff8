/*
 * Parses a four-field, comma-separated identification line into device details and exposes them
 * through IDeviceInfo and IConnectionResp. Create is the only way to build an instance. It returns
 * null unless every field checks out, which lets RespFactory fall back to plain text. Details the
 * line cannot carry are reported as not available or null.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses.Connections;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;
using System;
using System.Text.RegularExpressions;

namespace customizerDriversLib.Protocol.Responses
{
    public class IdnAsciiResp : AsciiResponse, IDeviceInfo, IConnectionResp
    {
        private readonly string _manuf;
        private readonly int _platformId;
        private readonly int _productId;
        private readonly string _serial;
        private readonly string _fwVer;
        private readonly Version _usbVer;

        private IdnAsciiResp(string msg, string manufacturer, int platformId, int productId, string serial, string fwVer, Version usbVer) : base(msg)
        {
            _manuf = manufacturer;
            _platformId = platformId;
            _productId = productId;
            _serial = serial;
            _fwVer = fwVer;
            _usbVer = usbVer;
        }

        public override string ToString()
        {
            return $"IdnAsciiResp <Manufacturer {_manuf}, Platform: {_platformId}, Product: {_productId}, Serial: {_serial}, Firmware: {_fwVer}, USB: {_usbVer}>";
        }

        /// <summary>
        /// Expects manufacturer, two numbers joined by "_", serial, and firmware and USB versions
        /// joined by "_". For example, "M,12_34,SN1,1.2.3_2.0" gives manufacturer M, platform 12,
        /// product 34, serial SN1, firmware text "1.2.3" and USB Version 2.0. Any other field count
        /// or shape returns null.
        /// </summary>
        public static IResponse? Create(string rawData)
        {
            IResponse? resp = null;

            var rawArr = rawData.Split(',');

            if (rawArr.Length == 4)
            {
                var pidVidArr = rawArr[1].Split('_');
                if (pidVidArr.Length == 2 && Int32.TryParse(pidVidArr[0], out int pid) && Int32.TryParse(pidVidArr[1], out int vid))
                {
                    var verArr = rawArr[3].Split('_');
                    if (verArr.Length == 2)
                    {
                        Regex fwRx = new("([0-9])+\\.([0-9])+\\.([0-9])+");
                        Regex devRx = new("([0-9])+\\.([0-9])+");
                        // The regexes are unanchored, so they only require the pattern to appear
                        // somewhere in each part. Version.TryParse then requires the whole USB
                        // part to parse as a version.
                        if (fwRx.IsMatch(verArr[0]) && devRx.IsMatch(verArr[1]) && Version.TryParse(verArr[1], out Version usbVer))
                        {
                            // The first number becomes the platform id and the second the product
                            // id. The full trimmed line is kept as the message.
                            resp = new IdnAsciiResp(rawData, rawArr[0], pid, vid, rawArr[2], verArr[0], usbVer);
                        }
                    }
                }
            }
            return resp;
        }



        /// <summary>
        /// Members this line cannot supply return null or StringParam.NotAvailable(). Only the
        /// manufacturer, serial, firmware, platform, product and USB version are filled in.
        /// </summary>
        public int? DeviceId => null;

        public StringParam SerialNumber => new(_serial);

        public StringParam FirmwareVersion => new StringParam(_fwVer);

        public int? Platform => _platformId;

        public int? Product => _productId;

        public StringParam FriendlyName => StringParam.NotAvailable();

        public StringParam ComPortName => StringParam.NotAvailable();

        public StringParam DeviceDescription => StringParam.NotAvailable();

        public StringParam ManufacturerDescription => StringParam.NotAvailable();

        public StringParam ManufacturerName => new StringParam(_manuf);

        public RefParam<Version> UsbVersion => new RefParam<Version>(_usbVer);

        public int? UsbVid => null;

        public int? UsbPid => null;

        public DeviceStatus? Status => null;

        public ConnectionStatusType ConnectionStatus => ConnectionStatusType.Informational;

        /// <summary>
        /// The response is its own device-info record.
        /// </summary>
        public IDeviceInfo DeviceInfo => this;
    }
}
