namespace EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample
{
    using System.Collections.Generic;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;

    /// <summary>
    /// holder for apps collections entity
    /// </summary>
    public class AppCollectionEntity
    {
        /// <summary>
        /// Gets or sets the ManagedAppsCollection.
        /// </summary>
        public Result<List<ManagedApp>> ManagedAppsCollection { get; set; }

        /// <summary>
        /// Gets or sets the InventoryAppsCollection.
        /// </summary>
        public Result<List<ApplicationData>> InventoryAppsCollection { get; set; }

        /// <summary>
        /// Gets or sets the UserUuid.
        /// </summary>
        public string UserUuid { get; set; }
    }
}
