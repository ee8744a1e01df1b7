namespace EvviNo.Hub.Win32Agent.DSM.Entities
{
    using VELVEREN.Win32.Agent.Entity.Ipc;

    /// <summary>
    /// Sync options Entity
    /// </summary>
    public class SyncOptions
    {
        /// <summary>
        /// Gets or sets Sync Source value
        /// </summary>
        public SyncSource SyncSource { get; set; }

        /// <summary>
        /// Gets or sets value whether to use cached entitlement or not
        /// </summary>
        public bool UseCachedEntitlement { get; set; }

        /// <summary>
        /// Gets or sets value whether sync is triggered by reassignment of devices to new UEM server or not
        /// </summary>
        public bool TriggeredByReassignment { get; set; }
    }
}
