/*
 * Opens one LiteDB database file, brings it up to the schema version in DbVersion, and exposes one
 * repository object per stored collection, all sharing that single database handle. The
 * constructor runs its steps in a fixed order: create the folder, open the database, read its
 * UserVersion, migrate if it is behind, then build the repositories. A failed version read or a
 * failed repository build disposes the handle and throws. A failed migration is only logged.
 * ClearRepositoriesAsync empties the collections through the repositories, and Dispose leaves the
 * database open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LiteDB.Async;
using Microsoft.Extensions.Logging;
using Storage.Contexts;
using Storage.LiteDB;
using Storage.LiteDB.Repositories;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Storage.LiteDB;
using EvviNo.Hub.Storage.LiteDB.Migration;


namespace Provider.LiteDB
{
    /// <summary>
    /// Owns the database handle and the repository properties. The properties are set only inside
    /// CreateRepositories, so any instance that finishes construction has every one of them
    /// non-null and bound to the same database.
    /// </summary>
    public class LiteDbContextAsync : ILiteDbContextAsync
    {
        /// <summary>
        /// Schema version the database must reach. The constructor compares it with the file's
        /// UserVersion: a file at 0 is migrated toward 1, and a file at 1 or higher is left as it
        /// is. Raising this value makes every file with a lower UserVersion migrate the next time
        /// it is opened.
        /// </summary>
        public const int DbVersion = 1;

        /// <summary>
        /// Single handle shared by every repository. Being readonly, it can only change inside the
        /// constructor, where it is set to null after a failure just before the constructor throws.
        /// </summary>
        private readonly ILiteDatabaseAsync db;
        /// <summary>
        /// Made through the static Log factory rather than injected, so it exists before any
        /// database step and can record each failure below.
        /// </summary>
        private readonly ILogger<LiteDbContextAsync> logger;

        /// <summary>
        /// Precondition: dbContext.DbFilePath must include a directory part, and
        /// GetConnectionString must point LiteDB at that file. Exceptions from creating the folder
        /// or opening the database are not caught here and reach the caller directly.
        /// </summary>
        public LiteDbContextAsync(IDbContext dbContext)
        {
            logger = Log.CreateLogger<LiteDbContextAsync>();

            // Creates each missing folder on the path and does nothing when the folder already
            // exists, so LiteDB can then create the file inside it.
            Directory.CreateDirectory(Path.GetDirectoryName(dbContext.DbFilePath));
            db = new LiteDatabaseAsync(dbContext.GetConnectionString());

            // Starts as false so that a failed version read also skips migration.
            var migrate = false;
            if (db != null)
            {
                try
                {
                    // True only when the stored version is below DbVersion. For example, 0 < 1
                    // triggers migration, while a file already at 1 is not touched.
                    migrate = db.UserVersion < DbVersion;
                }
                catch (Exception e)
                {
                    // Any failure to read the version is treated as an unusable database rather
                    // than retried.
                    logger.LogError(e, "Failed to check db version");
                    // Disposing before clearing the field releases the file. With db now null,
                    // migration and repository creation are both skipped and the final else branch
                    // throws.
                    db.Dispose();
                    db = null;
                }
            }

            if (migrate)
            {
                // Runs before the repositories are built, so they are created over the migrated
                // file. MigrateDbs swallows its own errors, so construction continues even if
                // migration failed.
                MigrateDbs();
            }

            // db is null here only after a failed version read. A migration failure leaves it set.
            if (db != null)
            {
                // When this returns false, CreateRepositories has already reset every repository
                // property and logged the cause. The handle is disposed here so the file is not
                // held by an object that is never returned to anyone.
                if (CreateRepositories() == false)
                {
                    db.Dispose();
                    db = null;

                    throw new InvalidOperationException("Db provider repositories creation failed");
                }
            }
            else
            {
                // Reached only when the version read failed. The logged exception holds the real
                // cause; this one only signals that no usable context exists.
                throw new InvalidOperationException("Db provider creation failed");
            }
        }

        /// <summary>
        /// Returns the same handle the repositories use, so any work done directly on it shares
        /// their file and state.
        /// </summary>
        public ILiteDatabaseAsync Database => db;
        /// <summary>
        /// Each repository property from here down is assigned in CreateRepositories. The private
        /// setter keeps callers from swapping one out.
        /// </summary>
        public IActionRepository ActionRepository { get;  private set; }
        public IDsmConflictStateRepository DsmConflictStateRepository { get; private set; }
        public IOverrideRepository OverrideRepository { get; private set; }
        public ILookUpValueRepository LookUpValueRepository { get; private set; }
        public ISchedulerRepository SchedulerRepository { get; private set; }
        public ITimeWindowRepository TimeWindowRepository { get; private set; }
        public IDsmTaskScheduleRepository DsmTaskScheduleRepository { get; private set; }
        public IAgentSettingRepository AgentSettingsRepository { get; private set; }
        public IAccessTokenRepository AccessTokenRepository { get; private set; }
        public IUserMapRepository UserMapRepository { get; private set; }
        public ISampleScheduleRepository SampleScheduleRepository { get; private set; }
        public ITelemetryRepository TelemetryRepository { get; private set; }
        public IProfilexRepository ProfilexRepository { get; private set; }
        public IProfileGroupRepository ProfileGroupRepository { get; private set; }
        public IProfileGroupSettingRepository ProfileGroupSettingRepository { get; private set; }
        public ICustomQueryDetailRepository CustomQueryDetailRepository { get; private set; }        
        public IDeviceActionQueueRepository DeviceActionQueueRepository { get; private set; }
        public IDeviceSensorChangeRepository DeviceSensorChangeRepository { get; private set; }
        public IDeviceSensorValueRepository DeviceSensorValueRepository { get; private set; }
        public IScriptDetailsRepository ScriptDetailsRepository { get; private set; }
        public IScriptExecutionDetailsRepository ScriptExecutionDetailsRepository { get; private set; }
        public IScriptVariableRepository ScriptVariableRepository { get; private set; }
        public IBaselineConcurrencyRepository BaselineConcurrencyRepository { get; private set; }
        public IBaselineStatusRepository BaselineStatusRepository { get; private set; }
        public IBitLockerRemovableDriveRepository BitLockerRemovableDriveRepository { get; private set; }
        public IBitLockerRepository BitLockerRepository { get; private set; }
        public IBitLockerRecoveryKeyRotationRepository BitLockerRecoveryKeyRotationRepository { get; private set; }
        public IAppDependencyRepository AppDependencyRepository { get; private set; }
        public IAppMetaDataRepository AppMetaDataRepository { get; private set; }
        public IDatabaseVersionRepository DatabaseVersionRepository { get; private set; }
        public IFilesAndActionRepository FilesAndActionRepository { get; private set; }
        public IProductProvisionRepository ProductProvisionRepository { get; private set; }
        public IProvisionJobRepository ProvisionJobRepository { get; private set; }
        public IWorkflowConfigRepository WorkflowConfigRepository { get; private set; }
        public IWorkflowTriggerRepository WorkflowTriggerRepository { get; private set; }
        public IWorkflowConfigMapRepository WorkflowConfigMapRepository { get; private set; }
        public IWorkflowRepository WorkflowRepository { get; private set; }
        public IWorkflowResourceActionRepository WorkflowResourceActionRepository { get; private set; }
        public IWorkflowStatusRepository WorkflowStatusRepository { get; private set; }
        public IWorkflowStepRepository WorkflowStepRepository { get; private set; }
        public IWorkflowStepStatusRepository WorkflowStepStatusRepository { get; private set; }
        public IWorkflowTriggerScheduleRepository WorkflowTriggerScheduleRepository { get; private set; }
        public IWorkflowStatusReportHistoryRepository WorkflowStatusReportHistoryRepository { get; private set; }
        public IWorkflowStepLogRepository WorkflowStepLogRepository { get; private set; }
        public EvviNo.Hub.Storage.LiteDB.Repositories.DSM.IDsmEventStoreRepository DsmEventStoreRepository { get; private set; }
        public IProfileMetadataRepository ProfileMetadataRepository { get; private set; }
        public EvviNo.Hub.Storage.LiteDB.Repositories.Scripts.IScriptWorkflowMapRepository ScriptWorkflowMapRepository { get; private set; }
        public EvviNo.Hub.Storage.LiteDB.Repositories.DeviceEvent.IDeviceEventStoreRepository DeviceEventStoreRepository { get; private set; }
        public EvviNo.Hub.Storage.LiteDB.Repositories.Dem.IDemPrivilegeElevationProfileRepository DemPrivilegeElevationProfileRepository { get; private set; }
        public EvviNo.Hub.Storage.LiteDB.Repositories.WriteAheadStore.IWriteAheadStoreRepository WriteAheadStoreRepository { get; private set; }

        /// <summary>
        /// Empties the stored collections by calling DeleteAllAsync on the repositories. Every call
        /// starts while the list is being built, before anything is awaited, so they all run
        /// concurrently against the shared database. Task.WhenAll completes only after each task
        /// has finished, and if any task fails, the returned task faults with those exceptions. No
        /// deletion order is guaranteed, so nothing here may rely on another collection already
        /// being empty.
        /// </summary>
        public async Task ClearRepositoriesAsync()
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            await Task.WhenAll(
                new List<Task>()
                {
                    ActionRepository.DeleteAllAsync(),
                    DsmConflictStateRepository.DeleteAllAsync(),
                    OverrideRepository.DeleteAllAsync(),
                    LookUpValueRepository.DeleteAllAsync(),
                    SchedulerRepository.DeleteAllAsync(),
                    TimeWindowRepository.DeleteAllAsync(),
                    DsmTaskScheduleRepository.DeleteAllAsync(),
                    AgentSettingsRepository.DeleteAllAsync(),
                    AccessTokenRepository.DeleteAllAsync(),
                    UserMapRepository.DeleteAllAsync(),
                    SchedulerRepository.DeleteAllAsync(),
                    SampleScheduleRepository.DeleteAllAsync(),
                    TelemetryRepository.DeleteAllAsync(),
                    LookUpValueRepository.DeleteAllAsync(),
                    ProfilexRepository.DeleteAllAsync(),
                    ProfileGroupRepository.DeleteAllAsync(),
                    ProfileGroupSettingRepository.DeleteAllAsync(),
                    CustomQueryDetailRepository.DeleteAllAsync(),
                    DeviceActionQueueRepository.DeleteAllAsync(),
                    DeviceSensorChangeRepository.DeleteAllAsync(),
                    DeviceSensorValueRepository.DeleteAllAsync(),
                    ScriptDetailsRepository.DeleteAllAsync(),
                    ScriptExecutionDetailsRepository.DeleteAllAsync(),
                    ScriptVariableRepository.DeleteAllAsync(),
                    BaselineConcurrencyRepository.DeleteAllAsync(),
                    BaselineStatusRepository.DeleteAllAsync(),
                    BitLockerRemovableDriveRepository.DeleteAllAsync(),
                    BitLockerRepository.DeleteAllAsync(),
                    BitLockerRecoveryKeyRotationRepository.DeleteAllAsync(),
                    AppDependencyRepository.DeleteAllAsync(),
                    AppMetaDataRepository.DeleteAllAsync(),
                    DatabaseVersionRepository.DeleteAllAsync(),
                    FilesAndActionRepository.DeleteAllAsync(),
                    ProductProvisionRepository.DeleteAllAsync(),
                    ProvisionJobRepository.DeleteAllAsync(),
                    TimeWindowRepository.DeleteAllAsync(),

                    ActionRepository.DeleteAllAsync(),
                    DsmConflictStateRepository.DeleteAllAsync(),
                    OverrideRepository.DeleteAllAsync(),

                    // Workflow Repositories
                    WorkflowConfigRepository.DeleteAllAsync(),
                    WorkflowTriggerRepository.DeleteAllAsync(),
                    WorkflowConfigMapRepository.DeleteAllAsync(),
                    WorkflowRepository.DeleteAllAsync(),
                    WorkflowResourceActionRepository.DeleteAllAsync(),
                    WorkflowStatusRepository.DeleteAllAsync(),
                    WorkflowStepRepository.DeleteAllAsync(),
                    WorkflowStepStatusRepository.DeleteAllAsync(),
                    WorkflowTriggerScheduleRepository.DeleteAllAsync(),
                    WorkflowStatusReportHistoryRepository.DeleteAllAsync(),
                    WorkflowStepLogRepository.DeleteAllAsync(),

                    // Dem Repositories
                    DsmEventStoreRepository.DeleteAllAsync(),
                    ProfileMetadataRepository.DeleteAllAsync(),

                    // Script related Repositories
                    ScriptWorkflowMapRepository.DeleteAllAsync(),

                    // Device Event Store Repositories
                    DeviceEventStoreRepository.DeleteAllAsync(),

                    DemPrivilegeElevationProfileRepository.DeleteAllAsync(),

                    // WAS
                    WriteAheadStoreRepository.DeleteAllAsync()
                }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Hands the open handle and DbVersion to DbMigrationAsync, which carries out the upgrade.
        /// Any exception is logged and dropped, so the constructor goes on to build repositories
        /// over a file that may still be at its old version. The caller cannot tell from here
        /// whether migration succeeded.
        /// </summary>
        private void MigrateDbs()
        {
            try
            {
                var dbMigration = new DbMigrationAsync();
                dbMigration.Migrate(db, DbVersion);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to migrate db");
            }
        }

        /// <summary>
        /// Builds one repository per property over the shared handle and reports the outcome as a
        /// bool instead of throwing. Either every property is set and true is returned, or every
        /// property is reset to null and false is returned, so the object never holds a partial
        /// set.
        /// </summary>
        private bool CreateRepositories()
        {
            try
            {
                // Not used by agent, has no collection
                // However we might get the global mapper unmapped properties issue in case the data is saved by older client to contain these properties
                // Registering here makes sure it wont happen, and is optimized to be called once
                EvviNo.Hub.Storage.LiteDB.BsonMapping.SetGlobalMapperProperties();

                // The mapper call above runs before any repository is created. Each constructor
                // receives the same db, and an exception from any one jumps to the catch, which
                // discards the ones already built.
                ActionRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.DSM.ActionRepository(db);
                DsmConflictStateRepository = new DsmConflictStateRepository(db);
                OverrideRepository = new Storage.LiteDB.Repositories.OverrideRepository(db);
                LookUpValueRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.LookUpValue.LookUpValueRepository(db);
                SchedulerRepository = new Storage.LiteDB.Repositories.SchedulerRepository(db);
                TimeWindowRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.TimeWindow.TimeWindowRepository(db);
                DsmTaskScheduleRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.DSM.DsmTaskScheduleRepository(db);
                AgentSettingsRepository = new AgentSettingRepository(db);
                AccessTokenRepository = new AccessTokenRepository(db);
                UserMapRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Setting.UserMapRepository(db);
                SampleScheduleRepository = new SampleScheduleRepository(db);
                TelemetryRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Telemetry.TelemetryRepository(db);
                ProfilexRepository = new ProfilexRepository(db);
                ProfileGroupRepository = new ProfileGroupRepository(db);
                ProfileGroupSettingRepository = new ProfileGroupSettingRepository(db);
                CustomQueryDetailRepository = new CustomQueryDetailRepository(db);
                DeviceActionQueueRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.DeviceActionQueueRepository(db);
                DeviceSensorChangeRepository = new DeviceSensorChangeRepository(db);
                DeviceSensorValueRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.CustomQuery.DeviceSensorValueRepository(db);
                ScriptDetailsRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Scripts.ScriptDetailsRepository(db);
                ScriptExecutionDetailsRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Scripts.ScriptExecutionDetailsRepository(db);
                ScriptVariableRepository = new ScriptVariableRepository(db);
                BaselineConcurrencyRepository = new BaselineConcurrencyRepository(db);
                BaselineStatusRepository = new BaselineStatusRepository(db);
                BitLockerRemovableDriveRepository = new BitLockerRemovableDriveRepository(db);
                BitLockerRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.BitLocker.BitLockerRepository(db);
                BitLockerRecoveryKeyRotationRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.BitLocker.BitLockerRecoveryKeyRotationRepository(db);
                AppDependencyRepository = new AppDependencyRepository(db);
                AppMetaDataRepository = new AppMetaDataRepository(db);
                DatabaseVersionRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Database.DatabaseVersionRepository(db);
                FilesAndActionRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Products.FilesAndActionRepository(db);
                ProductProvisionRepository = new ProductProvisionRepository(db);
                ProvisionJobRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Products.ProvisionJobRepository(db);
                WorkflowConfigRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowConfigRepository(db);
                WorkflowTriggerRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowTriggerRepository(db);
                WorkflowConfigMapRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowConfigMapRepository(db);
                WorkflowRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowRepository(db);
                WorkflowResourceActionRepository = new WorkflowResourceActionRepository(db);
                WorkflowStatusRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowStatusRepository(db);
                WorkflowStepRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowStepRepository(db);
                WorkflowStepStatusRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowStepStatusRepository(db);
                WorkflowTriggerScheduleRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowTriggerScheduleRepository(db);
                WorkflowStatusReportHistoryRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Workflow.WorkflowStatusReportHistoryRepository(db);
                WorkflowStepLogRepository = new WorkflowStepLogRepository(db);
                DsmEventStoreRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.DSM.DsmEventStoreRepository(db);
                ProfileMetadataRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.ProfileMetadataRepository(db);
                ScriptWorkflowMapRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Scripts.ScriptWorkflowMapRepository(db);
                DeviceEventStoreRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.DeviceEvent.DeviceEventStoreRepository(db);
                DemPrivilegeElevationProfileRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.Dem.DemPrivilegeElevationProfileRepository(db);
                WriteAheadStoreRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.WriteAheadStore.WriteAheadStoreRepository(db);

                // Reached only when every repository constructor above succeeded.
                return true;
            }
            catch (Exception e)
            {
                // Resets every property, including those assigned before the failing constructor,
                // so a half-built set is never visible. The constructor then disposes the handle
                // and throws.
                ActionRepository = null;
                DsmConflictStateRepository = null;
                OverrideRepository = null;
                LookUpValueRepository = null;
                SchedulerRepository = null;
                TimeWindowRepository = null;
                DsmTaskScheduleRepository = null;
                AgentSettingsRepository = null;
                AccessTokenRepository = null;
                UserMapRepository = null;
                SampleScheduleRepository = null;
                TelemetryRepository = null;
                ProfilexRepository = null;
                ProfileGroupRepository = null;
                ProfileGroupSettingRepository = null;
                CustomQueryDetailRepository = null;
                DeviceActionQueueRepository = null;
                DeviceSensorChangeRepository = null;
                DeviceSensorValueRepository = null;
                ScriptDetailsRepository = null;
                ScriptExecutionDetailsRepository = null;
                ScriptVariableRepository = null;
                BaselineConcurrencyRepository = null;
                BaselineStatusRepository = null;
                BitLockerRemovableDriveRepository = null;
                BitLockerRepository = null;
                BitLockerRecoveryKeyRotationRepository = null;
                AppDependencyRepository = null;
                AppMetaDataRepository = null;
                DatabaseVersionRepository = null;
                FilesAndActionRepository = null;
                ProductProvisionRepository = null;
                ProvisionJobRepository = null;
                WorkflowConfigRepository = null;
                WorkflowTriggerRepository = null;
                WorkflowConfigMapRepository = null;
                WorkflowRepository = null;
                WorkflowResourceActionRepository = null;
                WorkflowStatusRepository = null;
                WorkflowStepRepository = null;
                WorkflowStepStatusRepository = null;
                WorkflowTriggerScheduleRepository = null;
                WorkflowStatusReportHistoryRepository = null;
                WorkflowStepLogRepository = null;
                DsmEventStoreRepository = null;
                ProfileMetadataRepository = null;
                ScriptWorkflowMapRepository = null;
                DeviceEventStoreRepository = null;
                DemPrivilegeElevationProfileRepository = null;
                WriteAheadStoreRepository = null;
                // Logged here because the constructor's exception carries only a generic message,
                // not this cause.
                logger.LogError(e, "Failed create db providers.");
            }

            // Reached only through the catch, since the success path returns inside the try.
            return false;
        }

        /// <summary>
        /// Leaves the database handle open, so it outlives this context and Database keeps
        /// returning the same live instance. Closing the file requires disposing Database directly.
        /// </summary>
        public void Dispose()
        {
            // Do not dispose database to keep lib open alive
        }
    }
}
