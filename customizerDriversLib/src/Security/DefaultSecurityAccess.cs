using customizerDriversLib.Protocol.Responses;

namespace customizerDriversLib.Security
{
    public class DefaultSecurityAccess : ISecurityAccess
    {
        public bool GetAuthentication(out ISecurityToken token)
        {
            token = new NoSecurityToken();

            return true;
        }

        public bool IsAuthenticated(int accessLevel)
        {
            return true;
        }
    }
}
