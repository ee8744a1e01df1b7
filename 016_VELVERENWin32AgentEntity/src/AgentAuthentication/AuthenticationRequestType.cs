namespace VELVEREN.Win32.Agent.Entity.AgentAuthentication
{
    public enum AuthenticationRequestType
    {
        HmacRequest,
        DeviceCheckout,
        // Names the callers use for the members above.
        CheckoutRequest = DeviceCheckout,
        SharedDevice_Checkout = DeviceCheckout,
    }
}
