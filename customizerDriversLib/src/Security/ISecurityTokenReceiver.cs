namespace customizerDriversLib.Security
{
    /// <summary>
    /// A command that sends the elevated-access token with its request.
    /// </summary>
    public interface ISecurityTokenReceiver
    {
        void UpdateSecurity(ISecurityAccess auth);
    }
}
