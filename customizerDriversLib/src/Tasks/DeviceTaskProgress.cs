using customizerDriversLib.Protocol.Responses;

namespace customizerDriversLib.Tasks
{
    /// <summary>
    /// Reported after each reply of a command's exchange.
    /// </summary>
    public class DeviceTaskProgress
    {
        public DeviceTaskProgress(int repliesReceived, IResponse response)
        {
            RepliesReceived = repliesReceived;
            Response = response;
        }

        public int RepliesReceived { get; }

        public IResponse Response { get; }
    }
}
