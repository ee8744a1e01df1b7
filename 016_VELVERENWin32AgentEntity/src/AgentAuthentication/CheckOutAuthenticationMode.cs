namespace VELVEREN.Win32.Agent.Entity.AgentAuthentication
{
    public enum CheckOutAuthenticationMode
    {
        Credentials,
        UserObjectGuid,
        VidmTokens
    }
}
