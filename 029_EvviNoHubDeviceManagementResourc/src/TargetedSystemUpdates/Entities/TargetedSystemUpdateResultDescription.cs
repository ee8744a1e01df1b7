namespace EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities
{
    /// <summary>
    /// Description for the execution events.
    /// </summary>
    public class TargetedSystemUpdateResultDescription
    {
        /// <summary>
        /// Gets or sets Errors.
        /// </summary>
        public string Errors { get; set; }

        /// <summary>
        /// Gets or sets the error code for the execution.
        /// </summary>
        public TargetedSystemUpdateErrorCode ErrorCode { get; set; }
    }
}
