namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums
{
    /// <summary>
    /// Possible values for the hub to send as response for user-action.
    /// </summary>
    public enum UserActionResult
    {
        /// <summary>
        /// Success
        /// </summary>
        Success,

        /// <summary>
        /// For user-cancelled action
        /// </summary>
        Cancelled,

        /// <summary>
        /// Failed
        /// </summary>
        Failed
    }
}
