/*
 * Decides whether a command can run on a device with a given USB version and, if it cannot, holds
 * the error response to return in its place. IsCompatible must run first because it sets the
 * _errorResp that GetErrorResponse reads; before that, GetErrorResponse throws.
 */
using customizerDriversLib.Entry.Commands;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Utility;

namespace customizerDriversLib.Entry
{
    public class Compatibility
    {
        private readonly ICmd _cmd;
        private readonly System.Version _usbVersion;
        private RefParam<Protocol.Responses.IResponse> _errorResp;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="command">The command to be tested.</param>
        public Compatibility(ICmd command, System.Version usbVersion)
        {
            _cmd = command;
            _usbVersion = usbVersion;
            // Starts as not available so GetErrorResponse can tell that IsCompatible has not yet
            // run.
            _errorResp = RefParam<Protocol.Responses.IResponse>.NotAvailable();
        }
        public bool IsCompatible()
        {
            bool result = true;
            _errorResp = new RefParam<Protocol.Responses.IResponse>(true , null);

            // Only an exact 2.0 match is checked, so a version of 2.1 or 1.0 accepts every
            // command.
            if(_usbVersion == new System.Version(2, 0))
            { 
                switch(_cmd)
                {
                    // Under 2.0, either bootloader read gets false and a not-supported error that
                    // names the command and version.
                    case ReadRecoveryBootloaderCmd _:
                    case ReadNormalBootloaderCmd _:
                        result = false;
                        _errorResp = new RefParam<Protocol.Responses.IResponse>(
                            new CmdNotSupportedErrorResp(_cmd, _usbVersion));
                        break;
                }
            }

            return result;
        }
        public Protocol.Responses.IResponse GetErrorResponse()
        {
            if (_errorResp.HasValue == false)
                throw new System.InvalidOperationException("The IsCompatible method must be called before this method.");

            return _errorResp.Value;
        }
    }
}
