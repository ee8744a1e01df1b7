/*
 * Gathers one repository per stored model type behind a single disposable context, so callers
 * reach each LiteDB collection through a property instead of building repositories themselves.
 * Every member is a get-only property typed by its repository interface, which lets callers and
 * tests swap implementations. The BitLocker, DSM, script, workflow, device and other repositories
 * in this document implement these interfaces. The context is IDisposable, so whoever obtains it
 * owns its disposal.
 */
using System;
using Storage.LiteDB.Repositories;
using Storage.Repositories;
using EvviNo.Hub.Storage.LiteDB.Repositories.DSM;
using EvviNo.Hub.Storage.LiteDB.Repositories.DeviceEvent;
using EvviNo.Hub.Storage.LiteDB.Repositories.Scripts;


namespace Storage.Contexts
{
    public interface ILiteDbContextAsync : IDisposable
    {
        IActionRepository ActionRepository { get; }
        IDsmConflictStateRepository DsmConflictStateRepository { get; }
        IOverrideRepository OverrideRepository { get; }
        ILookUpValueRepository LookUpValueRepository { get; }
        ISchedulerRepository SchedulerRepository { get; }
        ITimeWindowRepository TimeWindowRepository { get; }
        IDsmTaskScheduleRepository DsmTaskScheduleRepository { get; }
        IAgentSettingRepository AgentSettingsRepository { get; }
        IAccessTokenRepository AccessTokenRepository { get; }
        /// <summary>
        /// Adds GetUserByUserUuidAsync to the generic members. User records are keyed by the string
        /// UserUuid.
        /// </summary>
        IUserMapRepository UserMapRepository { get; }
        ISampleScheduleRepository SampleScheduleRepository { get; }
        ITelemetryRepository TelemetryRepository { get; }
        IProfilexRepository ProfilexRepository { get; }
        IProfileGroupRepository ProfileGroupRepository { get; }
        IProfileGroupSettingRepository ProfileGroupSettingRepository { get; }
        ICustomQueryDetailRepository CustomQueryDetailRepository { get; }
        IDeviceActionQueueRepository DeviceActionQueueRepository { get; }
        IDeviceSensorChangeRepository DeviceSensorChangeRepository { get; }
        /// <summary>
        /// Records are keyed by CompositeKey. The extra delete needs both attribute uuids and the
        /// owning user sid.
        /// </summary>
        IDeviceSensorValueRepository DeviceSensorValueRepository { get; }
        IScriptDetailsRepository ScriptDetailsRepository { get; }
        IScriptExecutionDetailsRepository ScriptExecutionDetailsRepository { get; }
        IScriptVariableRepository ScriptVariableRepository { get; }
        IBaselineConcurrencyRepository BaselineConcurrencyRepository { get; }
        IBaselineStatusRepository BaselineStatusRepository { get; }
        IBitLockerRemovableDriveRepository BitLockerRemovableDriveRepository { get; }
        /// <summary>
        /// Both BitLocker repositories here take their bulk delete from the given entity
        /// collection.
        /// </summary>
        IBitLockerRepository BitLockerRepository { get; }
        IBitLockerRecoveryKeyRotationRepository BitLockerRecoveryKeyRotationRepository { get; }
        IAppDependencyRepository AppDependencyRepository { get; }
        IAppMetaDataRepository AppMetaDataRepository { get; }
        /// <summary>
        /// Its single delete removes every record sharing the entity's version value.
        /// </summary>
        IDatabaseVersionRepository DatabaseVersionRepository { get; }
        /// <summary>
        /// Deleting one entity clears all records of that product.
        /// </summary>
        IFilesAndActionRepository FilesAndActionRepository { get; }
        IProductProvisionRepository ProductProvisionRepository { get; }
        /// <summary>
        /// Jobs are keyed by PolicyJobId, mapped with auto id on.
        /// </summary>
        IProvisionJobRepository ProvisionJobRepository { get; }
        IWorkflowConfigRepository WorkflowConfigRepository { get; }
        IWorkflowTriggerRepository WorkflowTriggerRepository { get; }
        IWorkflowConfigMapRepository WorkflowConfigMapRepository { get; }
        IWorkflowRepository WorkflowRepository { get; }
        IWorkflowResourceActionRepository WorkflowResourceActionRepository { get; }
        /// <summary>
        /// Deleting one status clears every status of its workflow.
        /// </summary>
        IWorkflowStatusRepository WorkflowStatusRepository { get; }
        IWorkflowStepRepository WorkflowStepRepository { get; }
        /// <summary>
        /// Besides entity deletes, it can clear all statuses of a list of step uuids at once.
        /// </summary>
        IWorkflowStepStatusRepository WorkflowStepStatusRepository { get; }
        IWorkflowTriggerScheduleRepository WorkflowTriggerScheduleRepository { get; }
        IWorkflowStatusReportHistoryRepository WorkflowStatusReportHistoryRepository { get; }
        IWorkflowStepLogRepository WorkflowStepLogRepository { get; }
        IDsmEventStoreRepository DsmEventStoreRepository { get; }
        IProfileMetadataRepository ProfileMetadataRepository { get; }
        /// <summary>
        /// Its interface adds DeleteManyWorkflowsAsync, which clears mappings by workflow uuid.
        /// </summary>
        IScriptWorkflowMapRepository ScriptWorkflowMapRepository { get; }
        IDeviceEventStoreRepository DeviceEventStoreRepository { get; }
        /// <summary>
        /// Written with its full namespace because no using directive in this file imports the Dem
        /// namespace.
        /// </summary>
        EvviNo.Hub.Storage.LiteDB.Repositories.Dem.IDemPrivilegeElevationProfileRepository DemPrivilegeElevationProfileRepository { get; }
        /// <summary>
        /// Also fully qualified, since the WriteAheadStore namespace is not imported by the using
        /// directives above.
        /// </summary>
        EvviNo.Hub.Storage.LiteDB.Repositories.WriteAheadStore.IWriteAheadStoreRepository WriteAheadStoreRepository { get; }
    }
}
