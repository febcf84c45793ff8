// Stand-in for the AWS SDK (AWSSDK.Core): the region, credential and retry types the sign-in code names.
namespace Amazon
{
    public sealed class RegionEndpoint
    {
        private RegionEndpoint(string systemName) => SystemName = systemName;

        public string SystemName { get; }

        public static RegionEndpoint GetBySystemName(string systemName) => new(systemName);
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public class AnonymousAWSCredentials : AWSCredentials
    {
    }

    public enum RequestRetryMode
    {
        Legacy,
        Standard,
        Adaptive
    }

    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message) : base(message)
        {
        }
    }
}
