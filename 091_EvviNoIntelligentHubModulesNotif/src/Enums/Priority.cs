namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums
{
    /// <summary>
    /// Priorities for notification
    /// </summary>
    public enum Priority
    {
        /// <summary>
        /// Declaration order sets the values: Blocking is 0, Important is 1.
        /// </summary>
        Blocking,
        Important
    }
}
