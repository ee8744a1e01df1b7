namespace VELVEREN.Win32.Agent.Entity.AgentAuthentication
{
    public enum CheckOutAuthenticationMode
    {
        Credentials,
        UserObjectGuid,
        VidmTokens,
        AccessTokenAndExternalID,
        Manual,
        Pin,
        Uem,
        // Names the callers use for the members above.
        UsernameAndPassword = Credentials,
        Vidm = VidmTokens,
    }
}
