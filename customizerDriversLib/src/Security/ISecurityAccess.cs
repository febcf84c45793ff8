namespace customizerDriversLib.Security
{
    public interface ISecurityAccess
    {
        /// <summary>
        /// False when access was asked for and not granted.
        /// </summary>
        bool GetAuthentication(out ISecurityToken token);

        bool IsAuthenticated(int accessLevel);
    }
}
