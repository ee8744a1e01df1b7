namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the priorities at which items are invoked in the dispatcher.
    /// </summary>
    public enum DispatcherPriority
    {
        /// <summary>
        /// Idle priority.
        /// </summary>
        Idle = -2,

        /// <summary>
        /// Low priority.
        /// </summary>
        Low = -1,

        /// <summary>
        /// Normal priority.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// High priority.
        /// </summary>
        High = 1
    }
}
