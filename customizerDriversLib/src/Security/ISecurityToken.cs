namespace customizerDriversLib.Security
{
    public interface ISecurityToken
    {
        /// <summary>
        /// True when requests must carry the token.
        /// </summary>
        bool IsRequired { get; }

        /// <summary>
        /// True (with the token) when there is a token to send.
        /// </summary>
        bool GetToken(out byte[]? token);
    }
}
