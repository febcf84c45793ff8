/*
 * Stands for a connection response reporting that communications were lost; it carries no state,
 * so each property returns a fixed value.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Tasks;

namespace customizerDriversLib.Protocol.Responses.Connections
{
    public class CommsLostConnectionResp : IConnectionResp
    {
        #region Properties

        public ConnectionStatusType ConnectionStatus
        {
            get
            {
                return ConnectionStatusType.CommsLost;
            }
        }

        public IDeviceInfo DeviceInfo
        {
            get
            {
                // A new, empty DeviceInfo is built on each read, so two reads give two distinct
                // objects and callers get no device details from this response.
                return new DeviceInfo();
            }
        }

        public ResponseType RType
        {
            get
            {
                return ResponseType.connection;
            }
        }

        public int? CmdId
        {
            get
            {
                return null;
            }
        }

        public ResponseError Error
        {
            get
            {
                return ResponseError.NoError;
            }
        }

        public string Result
        {
            get
            {
                // An empty JSON object, since a lost link has no command id and Error reports
                // NoError.
                return "{}";
            }
        }
        #endregion
        
        public override string ToString()
        {
            return "CommsLostConnectionResp";
        }
    }
}
