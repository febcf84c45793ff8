/*
 * Numeric device command identifiers; 208 and 209 are the request and challenge steps of the
 * elevated-access exchange.
 */
namespace customizerDriversLib.Protocol.Responses
{
    /// <summary>
    /// Device command identifiers.
    /// </summary>
    public enum DevCmd
    {
        ReadDatabaseProperties = 1,
        EnterDfu = 152,
        ElevateAccessRequestResp = 208,
        ElevateAccessChallengeResp = 209,
        EndElevatedAccess = 221
    }
}
