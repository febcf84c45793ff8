/*
 * Connection response signalling Terminate status, carrying no command, no error and an empty JSON
 * result.
 */
using customizerDriversLib.Entry;
using customizerDriversLib.Protocol.Responses.Errors;
using customizerDriversLib.Tasks;

namespace customizerDriversLib.Protocol.Responses.Connections
{
	public class TerminatedConnectionResp : IConnectionResp
	{
		public ConnectionStatusType ConnectionStatus => ConnectionStatusType.Terminate;

		/// <summary>
		/// Each read builds a new DeviceInfo with its parameterless constructor, so two reads
		/// return different objects.
		/// </summary>
		public IDeviceInfo DeviceInfo => new DeviceInfo();

		public ResponseType RType => ResponseType.connection;

		public int? CmdId => null;

		public ResponseError Error => ResponseError.NoError;

		public string Result => "{}";

		public override string ToString()
		{
			return $"TerminatedConnectionResp";
		}
	}
}
