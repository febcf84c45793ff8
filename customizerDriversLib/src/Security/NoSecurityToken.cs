/*
 * The token for no granted access: not required, never one to send.
 */
namespace customizerDriversLib.Security
{
    public class NoSecurityToken : ISecurityToken
    {
        public bool IsRequired => false;

        public bool GetToken(out byte[]? token)
        {
            token = null;
            return false;
        }
    }
}
