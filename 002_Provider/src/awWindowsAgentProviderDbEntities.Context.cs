namespace Provider
{
    using Helpers;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using Microsoft.Extensions.DependencyInjection;
    using VELVEREN.Win32.Utilities.DI;
    using VELVEREN.Win32.Utilities.GenericHelper;

    /// <summary>
    /// The awWindowsAgentProviderDbEntities.
    /// </summary>
    public class awWindowsAgentProviderDbEntities : DbContext
    {

        private static string CreateDecryptedConnectionString(IHelper helper)
        {
            return "metadata=res://*/SqLiteProviderModel.csdl|res://*/SqLiteProviderModel.ssdl|res://*/SqLiteProviderModel.msl;provider=System.Data.SQLite.EF6;provider connection string=\""
                   + helper.ConnectionString + "\"";
        }
        public awWindowsAgentProviderDbEntities()
                : base(CreateDecryptedConnectionString(ServiceProviderHandle.ServiceProvider.GetService<IHelper>()))
        { }

        public awWindowsAgentProviderDbEntities(IHelper helper)
             : base(CreateDecryptedConnectionString(helper))
        { }
        /// <summary>
        /// The OnModelCreating.
        /// </summary>
        /// <param name="modelBuilder">The modelBuilder<see cref="DbModelBuilder"/>.</param>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
        /// <summary>
        /// Gets or sets the AgentSettings.
        /// </summary>
        public virtual DbSet<AgentSetting> AgentSettings { get; set; }
        /// <summary>
        /// Gets or sets the AWInstanceVMs.
        /// </summary>
        public virtual DbSet<AWInstanceVM> AWInstanceVMs { get; set; }
        /// <summary>
        /// Gets or sets the AWPolicies.
        /// </summary>
        public virtual DbSet<AWPolicy> AWPolicies { get; set; }
        /// <summary>
        /// Gets or sets the AWSourceVMs.
        /// </summary>
        public virtual DbSet<AWSourceVM> AWSourceVMs { get; set; }
        /// <summary>
        /// Gets or sets the AWUsbRestrictions.
        /// </summary>
        public virtual DbSet<AWUsbRestriction> AWUsbRestrictions { get; set; }
        /// <summary>
        /// Gets or sets the AWUserEntitlements.
        /// </summary>
        public virtual DbSet<AWUserEntitlement> AWUserEntitlements { get; set; }
        /// <summary>
        /// Gets or sets the databaseVersions.
        /// </summary>
        public virtual DbSet<databaseVersion> databaseVersions { get; set; }
        /// <summary>
        /// Gets or sets the FileAndActions.
        /// </summary>
        public virtual DbSet<FileAndAction> FileAndActions { get; set; }
        /// <summary>
        /// Gets or sets the LatestProfileGroups.
        /// </summary>
        public virtual DbSet<LatestProfileGroup> LatestProfileGroups { get; set; }
        /// <summary>
        /// Gets or sets the productProvisionJobs.
        /// </summary>
        public virtual DbSet<productProvisionJob> productProvisionJobs { get; set; }
        /// <summary>
        /// Gets or sets the productProvisionPackages.
        /// </summary>
        public virtual DbSet<productProvisionPackage> productProvisionPackages { get; set; }
        /// <summary>
        /// Gets or sets the profileGroups.
        /// </summary>
        public virtual DbSet<profileGroup> profileGroups { get; set; }
        /// <summary>
        /// Gets or sets the profileGroupSettings.
        /// </summary>
        public virtual DbSet<profileGroupSetting> profileGroupSettings { get; set; }
        /// <summary>
        /// Gets or sets the profilexes.
        /// </summary>
        public virtual DbSet<profilex> profilexes { get; set; }
        /// <summary>
        /// Gets or sets the AWDeviceUserMaps.
        /// </summary>
        public virtual DbSet<AWDeviceUserMap> AWDeviceUserMaps { get; set; }
        /// <summary>
        /// Gets or sets the DeviceActionQueues.
        /// </summary>
        public virtual DbSet<DeviceActionQueue> DeviceActionQueues { get; set; }
        /// <summary>
        /// Gets or sets the BitLockerProtectors.
        /// </summary>
        public virtual DbSet<BitLockerProtector> BitLockerProtectors { get; set; }
        /// <summary>
        /// Gets or sets the CustomQueryDetails.
        /// </summary>
        public virtual DbSet<CustomQueryDetail> CustomQueryDetails { get; set; }
        /// <summary>
        /// Gets or sets the CustomQueryLatestValues.
        /// </summary>
        public virtual DbSet<CustomQueryLatestValue> CustomQueryLatestValues { get; set; }
        /// <summary>
        /// Gets or sets the CustomQuerySampleHashMappings.
        /// </summary>
        public virtual DbSet<CustomQuerySampleHashMapping> CustomQuerySampleHashMappings { get; set; }
        /// <summary>
        /// Gets or sets the InterrogatorHashes.
        /// </summary>
        public virtual DbSet<InterrogatorHash> InterrogatorHashes { get; set; }
        /// <summary>
        /// Gets or sets the DeviceSensorChanges.
        /// </summary>
        public virtual DbSet<DeviceSensorChange> DeviceSensorChanges { get; set; }
        /// <summary>
        /// Gets or sets the DeviceSensorValues.
        /// </summary>
        public virtual DbSet<DeviceSensorValue> DeviceSensorValues { get; set; }
        /// <summary>
        /// Gets or sets the BaselineConcurrencyStatuses.
        /// </summary>
        public virtual DbSet<BaselineConcurrencyStatus> BaselineConcurrencyStatuses { get; set; }
        /// <summary>
        /// Gets or sets the BaselineStatuses.
        /// </summary>
        public virtual DbSet<BaselineStatus> BaselineStatuses { get; set; }
        /// <summary>
        /// Gets or sets the SampleSchedulers.
        /// </summary>
        public virtual DbSet<SampleScheduler> SampleSchedulers { get; set; }
        /// <summary>
        /// Gets or sets the TelemetrySettings.
        /// </summary>
        public virtual DbSet<TelemetrySetting> TelemetrySettings { get; set; }
        /// <summary>
        /// Gets or sets the Workflows.
        /// </summary>
        public virtual DbSet<Workflow> Workflows { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowStatuses.
        /// </summary>
        public virtual DbSet<WorkflowStatus> WorkflowStatuses { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowSteps.
        /// </summary>
        public virtual DbSet<WorkflowStep> WorkflowSteps { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowStepStatuses.
        /// </summary>
        public virtual DbSet<WorkflowStepStatus> WorkflowStepStatuses { get; set; }
        /// <summary>
        /// Gets or sets the Schedulers.
        /// </summary>
        public virtual DbSet<Scheduler> Schedulers { get; set; }
        /// <summary>
        /// Gets or sets the AccessTokens.
        /// </summary>
        public virtual DbSet<AccessToken> AccessTokens { get; set; }
        /// <summary>
        /// Gets or sets the TimeWindows.
        /// </summary>
        public virtual DbSet<TimeWindow> TimeWindows { get; set; }
        /// <summary>
        /// Gets or sets the AppMetadatas.
        /// </summary>
        public virtual DbSet<AppMetadata> AppMetadatas { get; set; }
        /// <summary>
        /// Gets or sets the DsmActionStores.
        /// </summary>
        public virtual DbSet<DsmActionStore> DsmActionStores { get; set; }
        /// <summary>
        /// Gets or sets the LookUpValues.
        /// </summary>
        public virtual DbSet<LookUpValue> LookUpValues { get; set; }
        /// <summary>
        /// Gets or sets the ScriptDetails.
        /// </summary>
        public virtual DbSet<ScriptDetail> ScriptDetails { get; set; }
        /// <summary>
        /// Gets or sets the ScriptExecutionDetails.
        /// </summary>
        public virtual DbSet<ScriptExecutionDetail> ScriptExecutionDetails { get; set; }
        /// <summary>
        /// Gets or sets the ScriptVariables.
        /// </summary>
        public virtual DbSet<ScriptVariable> ScriptVariables { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowConfigMaps.
        /// </summary>
        public virtual DbSet<WorkflowConfigMap> WorkflowConfigMaps { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowTriggers.
        /// </summary>
        public virtual DbSet<WorkflowTrigger> WorkflowTriggers { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowTriggerSchedulers.
        /// </summary>
        public virtual DbSet<WorkflowTriggerScheduler> WorkflowTriggerSchedulers { get; set; }
        /// <summary>
        /// Gets or sets the ResourceExecutionStates.
        /// </summary>
        public virtual DbSet<ResourceExecutionState> ResourceExecutionStates { get; set; }
        /// <summary>
        /// Gets or sets the ResourceResolutions.
        /// </summary>
        public virtual DbSet<ResourceResolution> ResourceResolutions { get; set; }
        /// <summary>
        /// Gets or sets the AppDependencies.
        /// </summary>
        public virtual DbSet<AppDependency> AppDependencies { get; set; }
        /// <summary>
        /// Gets or sets the WorkflowResourceActions.
        /// </summary>
        public virtual DbSet<WorkflowResourceAction> WorkflowResourceActions { get; set; }
        /// <summary>
        /// Gets or sets the Overrides.
        /// </summary>
        public virtual DbSet<Override> Overrides { get; set; }
        /// <summary>
        /// Gets or sets the BitlockerRemovableDrives.
        /// </summary>
        public virtual DbSet<BitlockerRemovableDrive> BitlockerRemovableDrives { get; set; }
        /// <summary>
        /// Gets or sets the DSMConflictStates.
        /// </summary>
        public virtual DbSet<DSMConflictState> DSMConflictStates { get; set; }
        /// <summary>
        /// Gets or sets the DsmSchedulers.
        /// </summary>
        public virtual DbSet<DsmScheduler> DsmSchedulers { get; set; }
    }
}
