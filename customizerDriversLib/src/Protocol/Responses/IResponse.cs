using customizerDriversLib.Protocol.Responses.Errors;

namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// A response from a device (or from the driver on its behalf).
    /// </summary>
    public interface IResponse
    {
        ResponseType RType { get; }

        int? CmdId { get; }

        ResponseError Error { get; }

        /// <summary>
        /// JSON representation of the response.
        /// </summary>
        string Result { get; }
    }
}
