namespace VELVEREN.Win32.Agent.Entity.AgentAuthentication
{
    public enum AuthenticationRequestType
    {
        HmacRequest,
        DeviceCheckout  
    }
}
