namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    /// <summary>
    /// Represents what started a reassignment attempt.
    /// </summary>
    public enum Trigger
    {
        None,
        UserLogon,
        SilentRetry,
        Retry,
        NetworkChange,
        OnceADay,
        QueryFromUem,
        ToastToUser,
        AssignToLoggedInUser,
        NDJTriggered,
        HubUiLaunched,
        CheckoutUser,
        MessageReceived,
        HmacSync
    }
}
