/*
 * Abstract base for errors the device itself reports in reply to an outgoing command. It stores
 * the command id, the raw CBOR tree and the device's negative code. Each subclass passes its fixed
 * code to the constructor and has to override Error and Result, because the base getters throw
 * NotSupportedException. ToString is shared and names the concrete class.
 */
using customizerDriversLib.Utility;

using System.Collections.Generic;
using System;

namespace customizerDriversLib.Protocol.Responses.Errors.Device
{
    /// <summary>
    /// A device communcations error occurred, initiated by Manager's outgoing command.
    /// </summary>
    public abstract class DeviceErrorResp : IResponse
    {
        private readonly int? _cmd;
        private readonly Dictionary<string, object> _msg;
        private readonly int _deviceErrorCode;

        /// <param name="deviceErrorCode">
        /// IMPORTANT: Only pass negative error codes here. Device error codes are defined as -ve!
        /// </param>
        public DeviceErrorResp(int? cmd, Dictionary<string, object> msg, int deviceErrorCode)
        {
            _cmd = cmd;
            _msg = msg;
            _deviceErrorCode = deviceErrorCode;
        }



        #region Properties
        /// <summary>
        /// Negative code used by device.
        /// </summary>
        public int DeviceErrorCode
        {
            get
            {
                return _deviceErrorCode;
            }
        }

        public ResponseType RType
        {
            get
            {
                return ResponseType.CBOR;
            }
        }

        public int? CmdId
        {
            get
            {
                return _cmd;
            }
        }

        /// <summary>
        /// Throws NotSupportedException; each subclass shown overrides it with its own
        /// ResponseError.
        /// </summary>
        public virtual ResponseError Error
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public virtual string Result
        {
            get 
            {
                throw new NotSupportedException();
            }
        }
        #endregion








        public override string ToString()
        {
            // GetType gives the runtime subclass name, e.g. BusyDeviceErrorResp, so one ToString
            // serves every subclass.
            string className = GetType().Name;

            // A missing command id prints as n/a, e.g. BusyDeviceErrorResp <cmd = n/a, errCode =
            // -2, ...>.
            return string.Format("{0} <cmd = {1}, errCode = {2}, {3}>",
                                 className,
                                 _cmd.HasValue ? _cmd.ToString() : "n/a",
                                 _deviceErrorCode,
                                 StrUtil.CborObjTreeToString(_msg));
        }
    }
}
