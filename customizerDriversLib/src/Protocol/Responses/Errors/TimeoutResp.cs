namespace customizerDriversLib.Protocol.Responses.Errors
{
    /// <summary>
    /// Used by drivers to respond when no response within timeout.
    /// </summary>
	public class TimeoutResp : IResponse
	{
		public ResponseType RType
		{
			get
			{
				return ResponseType.error;
			}
		}

		public string Result
		{
			get
			{
                return
                    string
                    .Format("{{\"error\": {0}}}",
                            Error.ToInt());
			}
		}

		/// <summary>
		/// Never required for this Response type.
		/// </summary>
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
				return ResponseError.Timeout;
			}
		}

		public override string ToString()
		{
			return "TimeoutResp";
		}
	}
}
