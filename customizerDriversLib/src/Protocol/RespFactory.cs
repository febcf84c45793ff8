/*
 * Turns decoded device replies into typed IResponse objects. A CBOR reply arrives as a
 * string-keyed dictionary: CreateCborResponse reads its "status", "cmd" and "fail" entries, sends
 * a non-zero status to the device-error builder and a zero status to the per-command builder, and
 * wraps anything neither handles as an invalid or unexpected-response error. An ASCII reply
 * arrives as bytes, is decoded as UTF-8 and is tried against the CBOR-mode parser, then the
 * identification parser, then plain text. All methods are static and keep no state between calls.
 */
using customizerDriversLib.Protocol.Responses;
using customizerDriversLib.Protocol.Responses.Cbor;
using customizerDriversLib.Protocol.Responses.Cbor.Factory;
using customizerDriversLib.Protocol.Responses.Cbor.Headers;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Protocol.Responses.Errors.Debug;
using customizerDriversLib.Protocol.Responses.Errors.Device;
using System;
using System.Collections.Generic;
using System.Text;

namespace customizerDriversLib.Protocol
{
    public class RespFactory
    {
        /// <summary>
        /// Never returns null: every path ends in a typed response or an error response. For
        /// example, {status: 0, cmd: 3} goes to ProcessSuccessfulResponse, and {status: -2} becomes
        /// BusyDeviceErrorResp with a null command.
        /// </summary>
        public static IResponse CreateCborResponse(Dictionary<string, object> rawData)
        {
            int? statusOpt = null;
            string failMsg = null;
            int? cmdOpt = null;


            {
                //get Status and Cmd
                if (rawData.TryGetValue("status", out object intObj))
                {
                    // Convert.ToInt32 accepts whichever boxed integer type the CBOR decoder
                    // produced, so int, uint and long status values are all read the same way.
                    statusOpt = Convert.ToInt32(intObj);
                }
                // The failure text is only looked at for negative statuses, so a "fail" entry on a
                // successful reply is ignored.
                if (statusOpt.HasValue && statusOpt.Value < 0 && rawData.TryGetValue("fail", out object failObj))
                {
                    failMsg = (string)failObj;
                }
                if (rawData.TryGetValue("cmd", out object rawCmd))
                {
                    cmdOpt = Convert.ToInt32(rawCmd);
                }

                //clean UNSECURE_RESP and DFU_RESP
                if (cmdOpt is 151 or 152)
                {
                    // Without this step, status 2 on these commands would reach
                    // ProcessDeviceErrorResponse. That method has no case for 2 and returns null,
                    // so the reply would end as DebugUnexpectedResponseErrorResp instead of
                    // UnsecureResp or EnterDfuResp.
                    if (statusOpt == 2) statusOpt = 0;
                }


                //status must be present
                if (statusOpt == null || (statusOpt.Value is 0 && cmdOpt == null))
                {
                    // Reached when status is absent, or when status is 0 but there is no command
                    // to dispatch on. For example, {status: 0} alone lands here.
                    return new InvalidCborRxErrorResp(rawData);
                }

                //dipatch here
                IResponse? resp = null;

                // Any non-zero status takes the error path, positive ones included. Statuses
                // outside -1..-7 yield null there and fall to the fallback below.
                if (statusOpt.Value != 0)
                    resp = ProcessDeviceErrorResponse(statusOpt.Value, cmdOpt, failMsg, rawData);
                else if (cmdOpt != null)
                    resp = ProcessSuccessfulResponse(cmdOpt.Value, rawData);

                // Catches both unknown status codes and success builders that return null, such as
                // a ReadDatabasePropertiesResp.Process call whose data list failed to parse.
                return resp ?? new DebugUnexpectedResponseErrorResp(cmdOpt, rawData);
            }
        }

        /// <summary>
        /// Maps the negative device status codes to their error types and returns null for any
        /// other status. The command may be null when the reply had no "cmd" key.
        /// </summary>
        private static IResponse? ProcessDeviceErrorResponse(int status, int? cmd, string? rxMsg, Dictionary<string, object> rawData)
        {
            IResponse? resp = null;

            //device error responses
            switch (status)
            {
                case -1://DL_ERROR_CBOR_ERR_GENERAL
                    resp = new GeneralDeviceErrorResp(cmd, rawData);
                    break;
                case -2://DL_ERROR_CBOR_ERR_BUSY
                    resp = new BusyDeviceErrorResp(cmd, rawData);
                    break;
                case -3://DL_ERROR_CBOR_ERR_TRUNCATED
                    resp = new TruncatedDeviceErrorResp(cmd, rawData);
                    break;
                case -4://DL_ERROR_CBOR_ERR_SYNTAX
                    resp = new SyntaxDeviceErrorResp(cmd, rawData);
                    break;
                case -5://DL_ERROR_CBOR_ERR_OUT_OF_RANGE
                    resp = new OutOfRangeDeviceErrorResp(cmd, rawData);
                    break;
                case -6://DL_ERROR_CBOR_ERR_ACCESS
                    resp = new AccessDeviceErrorResp(cmd, rawData);
                    break;
                case -7://DL_ERROR_CBOR_ERR_CMD_NOT_IMPL
                    resp = new CmdNotImplDeviceErrorResp(cmd, rawData);
                    break;
            }

            return resp;
        }

        /// <summary>
        /// Picks a builder by command id. The default case turns unknown commands into
        /// UnknownCborErrorResp, so null only comes back from a builder that rejected its data.
        /// </summary>
        private static IResponse? ProcessSuccessfulResponse(int cmd, Dictionary<string, object> rawData)
        {
            IResponse? resp = null;
            switch (cmd)
            {
                case 0://DL_CONNECT_REC_NATIVE_CMD_READ_DB
                    resp = Responses.ReadDatabaseResp.Process(rawData);
                    // The database read substitutes a dedicated error response for a failed parse,
                    // whereas the properties read below lets null pass through to the caller's
                    // fallback.
                    if (resp == null)
                        resp = new ReadDatabaseErrorResp(rawData);
                    break;
                case (int)DevCmd.ReadDatabaseProperties://DL_CONNECT_REC_NATIVE_CMD_READ_DB_PROP
                    resp = Responses.ReadDatabasePropertiesResp.Process(rawData);
                    break;
                case 3://DL_CONNECT_REC_NATIVE_CMD_READ_RTC_TIME
                    resp = ReadRtcTimeResp.Create(rawData);
                    break;
                case 4://DL_CONNECT_REC_NATIVE_CMD_READ_MANUF_INFO
                    resp = ReadManufacturerInfoResp.Create(rawData);
                    break;
                case 16: //DL_CONNECT_REC_BRIDGE_CMD_WRITE_DB
                    resp = new WriteDatabaseResp(rawData);
                    break;
                case 8: //DL_CONNECT_REC_BRIDGE_CMD_DEVICE_HEADER
                    resp = HeaderRespFactory.Create(rawData);
                    break;
                case 19://DL_CONNECT_REC_NATIVE_CMD_WRITE_RTC_TIME
                    resp = WriteRtcTimeResp.Create(rawData);
                    break;
                case 20://DL_CONNECT_REC_NATIVE_CMD_WRITE_MANUF_INFO
                    resp = WriteManufacturerInfoResp.Create(rawData);
                    break;
                case 151://DL_CONNECT_REC_BRIDGE_CMD_UNSECURE_RESP
                    resp = new UnsecureResp(rawData);
                    break;
                case (int)DevCmd.EnterDfu://DL_CONNECT_REC_BRIDGE_CMD_ENTER_DFU_RESP
                    resp = new EnterDfuResp(rawData);
                    break;
                //elevate
                case (int)DevCmd.ElevateAccessRequestResp://DL_CONNECT_REC_NATIVE_CMD_ELEVATE_ACCESS_REQ_RESP
                    // Both elevate-access builders always return a response, using their own error
                    // type when required keys are missing.
                    resp = CreateElevateAccessRequestResponse(rawData);
                    break;
                case (int)DevCmd.ElevateAccessChallengeResp://DL_CONNECT_REC_NATIVE_CMD_ELEVATE_ACCESS_CHALLENGE_RESP
                    resp = CreateElevateAccessChallengeResponse(rawData);
                    break;
                case (int)DevCmd.EndElevatedAccess://DL_CONNECT_REC_NATIVE_CMD_END_ELEVATED_ACCESS_RESP
                    resp = new EndElevatedAccessResp(rawData);
                    break;
                default:
                    resp = new UnknownCborErrorResp(cmd, rawData);
                    break;
            }

            return resp;
        }


        /// <summary>
        /// Order matters: the "CBOR" prefix check runs first, then the four-field identification
        /// format, and only then plain text. The result is null only when decoding throws.
        /// </summary>
        public static IResponse? CreateAsciiResponse(byte[] rawData)
        {
            IResponse? resp = null;
            string rspStr;
            try
            {
                // TrimEnd drops trailing whitespace such as a line ending, so the parsers below
                // see only the bare text.
                rspStr = Encoding.UTF8.GetString(rawData).TrimEnd();
            }
            catch (Exception)
            {
                rspStr = null;
            }

            if (rspStr != null)
            {
                resp = EnterCborModeResp.Create(rspStr);

                if (resp == null)
                    resp = IdnAsciiResp.Create(rspStr);

                if (resp == null) //general ASCII
                    resp = new AsciiResponse(Encoding.UTF8.GetString(rawData));
            }

            return resp;
        }

        /// <summary>
        /// Needs "id" boxed exactly as uint (an int-boxed id fails the type test) and "data" as a
        /// byte array. Anything else yields ElevateAccessRequestErrorResp.
        /// </summary>
        private static IResponse CreateElevateAccessRequestResponse(Dictionary<string, object> rawData)
        {
            IResponse? resp = null;

            if (rawData.TryGetValue("id", out object idObj) && rawData.TryGetValue("data", out object dataObj) && idObj is uint)
            {
                uint id = (uint)idObj;
                byte[] data = dataObj as byte[];
                if (data != null)
                {
                    resp = new ElevateAccessRequestResp(Convert.ToInt32(id), data, rawData);
                }
            }

            if (resp == null)
            {
                resp = new ElevateAccessRequestErrorResp(rawData);
            }

            return resp;
        }

        /// <summary>
        /// Needs "id" boxed as uint, "token" as a byte array and a "t" that Convert.ToInt32 can
        /// handle. A "t" it rejects with InvalidCastException, such as a byte array, makes t null,
        /// and the error response is returned.
        /// </summary>
        private static IResponse CreateElevateAccessChallengeResponse(Dictionary<string, object> rawData)
        {
            IResponse? resp = null;
            if (rawData.TryGetValue("id", out object idObj) &&
                rawData.TryGetValue("t", out object tObj) &&
                rawData.TryGetValue("token", out object tokenObj) && idObj is uint)
            {

                uint id = (uint)idObj;
                byte[]? key = tokenObj as byte[];

                if (key != null)
                {
                    int? t;
                    try
                    {
                        t = Convert.ToInt32(tObj);
                    }
                    catch (InvalidCastException)
                    {
                        t = null;
                    }

                    if (t != null)
                    {
                        resp = new ElevateAccessChallengeResp(Convert.ToInt32(id), t.Value, key, rawData);
                    }
                }
            }

            if (resp == null)
            {
                resp = new ElevateAccessChallengeErrorResp(rawData);
            }

            return resp;
        }
    }
}
