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
        HmacSync,
        // The service's start-up and its reassignment sync-and-sample request (033) start attempts too
        // (next free numbers: the code does not settle them).
        SystemStartup,
        ReassignmentSyncAndSample
    }
}
