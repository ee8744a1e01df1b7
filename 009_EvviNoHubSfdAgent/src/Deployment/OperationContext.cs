using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.HubApi.Apps;
using static EvviNo.Hub.SfdAgent.Deployment.OperationFlags;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    ///     Represents the operation related to <see cref="ManifestId" />.
    /// </summary>
    public class OperationContext : OperationContextBase<DependencyContext>, IOperationContext, IDeploymentLogger,
        IServiceProvider
    {
        private readonly StringBuilder log;
        private bool deleteOnClose;
        private DeploymentServices deploymentServices;

        /// <summary>
        ///     Initializes a new operation with a generated unique id.
        /// </summary>
        /// <param name="stateStore">
        ///     The state store <see cref="IStateStore" /> into which the <see cref="OperationContext" /> will be opened/created.
        /// </param>
        public OperationContext(IStateStore stateStore, bool isVolatile = false) : this(stateStore, Guid.NewGuid(),
            false, !isVolatile, isVolatile)
        {
        }

        /// <summary>
        ///     Initializes an operation using an existing id.
        /// </summary>
        /// <param name="stateStore">
        ///     The state store <see cref="IStateStore" /> into which the <see cref="OperationContext" /> will be opened/created.
        /// </param>
        /// <param name="operationId">The operation id to create</param>
        public OperationContext(IStateStore stateStore, Guid operationId, bool isVolatile = false)
            : this(stateStore, operationId, false, false, isVolatile)
        {
        }

        /// <summary>
        ///     Creates and initializes an operation with the given operation Id and optionally creates it if <paramref name="create" /> is set to <value>true</value>.
        /// </summary>
        /// <param name="stateStore">The state store <see cref="IStateStore" /> into which the <see cref="OperationContext" /> will be opened/created. </param>
        /// <param name="operationId">The operation Id</param>
        /// <param name="readOnly">If set to <value>true</value>, the <see cref="OperationContext"/> will be initialized as a read-only instance</param>
        /// <param name="create">If set to <value>true</value> the <see cref="OperationContext"/> will be created if it does not already exist</param>
        public OperationContext(IStateStore stateStore, Guid operationId, bool readOnly, bool create, bool isVolatile)
        {
            log = new StringBuilder();
            OperationId = operationId;

            IStateRecord record = null;
            if (isVolatile && !stateStore.OpenVolatileRecord("Queue", operationId.AsString(), out record))
            {
                Logger.TraceSource.Error($"Unable to create volatile Operation Context for id: {operationId}");
            }
            else if (!isVolatile && !stateStore.OpenRecord("Queue", operationId.AsString(), readOnly, create, out record))
            {
                Logger.TraceSource.Error($"Unable to open Operation Context for id: {operationId}");
            }
            else
            {
                if (!isVolatile && record.GetValue("Log", out string logData) && !string.IsNullOrEmpty(logData))
                {
                    log.Append(logData);
                }
            }

            Record = record;
        }

        public OperationContext(IStateRecord operationRecord) : base(operationRecord)
        {
            log = new StringBuilder();
            OperationId = Record.Name.FromString();

            if (Record.GetValue("Log", out string logData) && !string.IsNullOrEmpty(logData))
            {
                log.Append(logData);
            }
        }

        public OperationContext(Guid manifestId, OperationType operationType, IStateStore stateStore,
            OperationFlags operationFlags = OperationFlags.None, uint delayInMs = 0)
            : this(stateStore, false)
        {
            ManifestId = manifestId;
            OperationType = operationType;
            ExecutionState = ExecutionPlanState.Unstarted;
            CreationTime = DateTime.UtcNow.AddMilliseconds(delayInMs);
            OperationFlags = operationFlags;
        }

        /// <summary>
        ///     GUID value assigned to this operation.
        /// </summary>
        public Guid OperationId { get; private set; }

        /// <summary>
        ///     Value of the targeted ManifestId, stored to persist the exact command-line request input, as referenced by the Installer Language.
        /// </summary>
        public Guid ManifestId
        {
            get => Record.GetValue<string>("ManifestId", null).FromString();
            set => CheckAndSet("ManifestId", value);
        }

        /// <summary>
        ///     Determine cause of failure during Install or Rollback operations, <see cref="ExReasonCode" />
        /// </summary>
        public ExReasonCode ExReasonCode
        {
            get => Record.GetValue("ExReasonCode", ExReasonCode.None);
            set => Record.SetValue("ExReasonCode", (uint)value);
        }

        /// <summary>
        ///     This string stores the description of a failure during an Install or Rollback operation.
        /// </summary>
        public string ExDescription
        {
            get => Record.GetValue("ExDescription", (string)null) ?? string.Empty;
            set => CheckAndSet("ExDescription", value);
        }

        /// <summary>
        ///     This string stores the ISO 8601 formatted timestamp of a failure during an Install or Rollback operation.
        /// </summary>
        public string ExTimestamp
        {
            get => Record.GetValue("ExTimestamp", (string)null) ?? string.Empty;
            set => CheckAndSet("ExTimestamp", value);
        }

        /// <summary>
        ///     After launching an application with an executable installer, this field can hold the exit code of the process.
        /// </summary>
        public uint ProcessExitCode
        {
            get => Record.GetValue("ProcessExitCode", (uint)0);
            set => CheckAndSet("ProcessExitCode", value, 0);
        }

        /// <summary>
        ///     If an Install operation fails, stores the Rollback operation Id.
        ///     <para />
        ///     If a Rollback operation fails, stores the Install operation Id.
        /// </summary>
        public Guid RollbackOperationId
        {
            get => Record.GetValue("RollbackOperationId", (string)null).FromString();
            set => CheckAndSet("RollbackOperationId", value);
        }

        public OperationFlags OperationFlags
        {
            get => Record.GetValue("OperationFlags", OperationFlags.None);
            set => Record.SetValue("OperationFlags", (uint)value);
        }

        /// <summary>
        ///     Signals state of operation from the _ExecutionPlanState schema type.
        /// </summary>
        public ExecutionPlanState ExecutionState
        {
            get => Record.GetValue("ExecutionState", ExecutionPlanState.Unstarted);
            set => CheckAndSet("ExecutionState", (uint)value, uint.MaxValue);
        }

        public SourceType DownloadSourceType
        {
            get
            {
                return Enum.TryParse<SourceType>(Record.GetValue("DownloadSourceType", (string)null), true,
                    out var result)
                    ? result
                    : SourceType.Unknown;
            }
            set => CheckAndSet("DownloadSourceType", value.ToString());
        }

        public string SourceUrl
        {
            get => Record.GetValue("SourceUrl", (string)null);
            set => CheckAndSet("SourceUrl", value);
        }

        /// <summary>
        ///     Stores the UTC date/time when the operation was suspended.
        /// </summary>
        public DateTime SuspendedTime
        {
            get => DateTime.FromFileTimeUtc(Record.GetValue("PendingTime", DateTime.MaxValue.ToFileTimeUtc()));
            set
            {
                if (!value.IsDefault())
                {
                    Record.SetValue("PendingTime", value.ToFileTimeUtc());
                    return;
                }

                Record.DeleteValue("PendingTime");
            }
        }

        /// <summary>
        ///     Stores the UTC date/time when an operation is supposed to be woken from its suspended state.
        /// </summary>
        public DateTime WakeTime
        {
            get => DateTime.FromFileTimeUtc(Record.GetValue("WakeTime", DateTime.MaxValue.ToFileTimeUtc()));
            set => CheckAndSet("WakeTime", value, false);
        }

        /// <summary>
        ///     Stores the UTC date/time when an operation was created.
        /// </summary>
        public DateTime CreationTime
        {
            get => DateTime.FromFileTimeUtc(Record.GetValue("CreationTime", DateTime.MaxValue.ToFileTimeUtc()));
            set => CheckAndSet("CreationTime", value, false);
        }

        public bool IsInstallAppNotificationsHidden => OperationType == OperationType.Install &&
                                                       OperationFlags.HasFlag(OperationFlags.SuppressNotificationForInstall);

        public bool IsSuspended => SuspendState != PendingState.None;

        /// <summary>
        ///     Will contain flags that indicate complete, failure or intent to install, along with direction.
        /// </summary>
        public uint NotificationFlags
        {
            get => Record.GetValue("NotificationFlags", (uint)0);
            set => Record.SetValue("NotificationFlags", value);
        }

        /// <summary>
        ///     Whenever a download error occurs, this value is incremented.
        ///     <para>For recoverable retries, this value should have a limit across multiple sessions.</para>
        /// </summary>
        public uint DownloadFailureCount
        {
            get => Record.GetValue("DownloadFailureCount", (uint)0);
            set => CheckAndSet("DownloadFailureCount", value, 0);
        }

        /// <summary>
        ///     Whenever an execution error occurs, this value is incremented.
        ///     <para>For recoverable retries, this value should have a limit across multiple sessions.</para>
        /// </summary>
        public uint ExecFailureCount
        {
            get => Record.GetValue("ExecFailureCount", (uint)0);
            set => CheckAndSet("ExecFailureCount", value, 0);
        }

        /// <summary>
        ///     Stores a manifest id of another manifest that provides a dependency for this one.
        /// </summary>
        public Guid RelatedManifestId
        {
            get => Record.GetValue("RelatedManifestId", (string)null).FromString();
            set => Record.SetValue("RelatedManifestId", value.AsString());
        }

        public string MdmAccountId
        {
            get => Record.GetValue("MdmAccountId", (string)null);
            set => CheckAndSet("MdmAccountId", value);
        }

        public string UserSid
        {
            get => Record.GetValue("UserSid", (string)null);
            set => CheckAndSet("UserSid", value);
        }

        public DateTime ExecutionStartTime
        {
            get => DateTime.FromFileTime(Record.GetValue("ExecutionStartTime", DateTime.MaxValue.ToFileTime()));
            set => CheckAndSet("ExecutionStartTime", value, true);
        }

        public DateTime ExecutionEndTime
        {
            get => DateTime.FromFileTime(Record.GetValue("ExecutionEndTime", DateTime.MaxValue.ToFileTime()));
            set => CheckAndSet("ExecutionEndTime", value, true);
        }

        /// <summary>
        ///     Stores the UTC date/time when patch content was downloaded (without verifying it)
        /// </summary>
        public DateTime DownloadedTime
        {
            get
            {
                var dt = Record.GetValue("DownloadedTime", 0L);
                if (dt != 0)
                {
                    return DateTime.FromFileTime(dt);
                }

                return DateTime.MinValue;
            }
            set
            {
                var fromDateTime = value == DateTime.MinValue ? 0 : value.ToFileTime();
                Record.SetValue("DownloadedTime", fromDateTime);
            }
        }

        public uint DeferralCurrentCount
        {
            get => Record.GetValue("DeferralCurrentCount", (uint)0);
            set => CheckAndSet("DeferralCurrentCount", value);
        }

        public DateTime DeferralCurrentCountTime
        {
            get => DateTime.FromFileTimeUtc(
                Record.GetValue("DeferralCurrentCountTime", DateTime.MaxValue.ToFileTimeUtc()));
            set => CheckAndSet("DeferralCurrentCountTime", value, false);
        }

        public uint DeferralLimit
        {
            get => Record.GetValue("DeferralLimit", (uint)0);
            set => CheckAndSet("DeferralLimit", value);
        }

        public uint DeferralInterval
        {
            get => Record.GetValue("DeferralInterval", (uint)0);
            set => CheckAndSet("DeferralInterval", value);
        }

        public bool UseUemDeferral
        {
            get => Record.GetValue("DeferralUseUem", (uint)0) != 0;
            set => CheckAndSet("DeferralUseUem", (uint)(value ? 1 : 0));
        }

        public string DeferralHeader
        {
            get => Record.GetValue("DeferralHeader", (string)null);
            set => CheckAndSet("DeferralHeader", value);
        }

        public string DeferralMessage
        {
            get => Record.GetValue("DeferralMessage", (string)null);
            set => CheckAndSet("DeferralMessage", value);
        }

        public DateTime DeferralDeadline
        {
            get => DateTime.FromFileTimeUtc(Record.GetValue("DeferralDeadline", DateTime.MaxValue.ToFileTimeUtc()));
            set => CheckAndSet("DeferralDeadline", value, false);
        }

        /// <summary>
        ///     The operation id that the @see OperationContext has gone and started working off of before this current operation.
        /// </summary>
        public Guid LastOperationId { get; set; }

        public Guid PreviousLastOperationId { get; set; }

        /// <summary>
        ///     Stores the CMID of the specific Suspend State for the given overall OperationState
        /// </summary>
        public Guid? SuspendStateRelatedCmId { get; set; }

        /// <summary>
        ///     Represents the state that the operation is in
        /// </summary>
        public DeploymentStage Stage
        {
            get => Record.GetValue("DeploymentStage", DeploymentStage.None);
            set => Record.SetValue("DeploymentStage", (uint)value);
        }

        /// <summary>
        ///     A read-write enumerator that goes through all manifest Ids, representing all child operations.
        /// </summary>
        public IEnumerable<DependencyContext> Dependencies
        {
            get
            {
                foreach (var recordSubkey in Record.GetRecords(false))
                {
                    yield return DependencyContext.FromRecord(recordSubkey);
                }
            }
        }

        /// <summary>
        ///     A read-only enumerator that goes through all manifest Ids, representing all child operations.
        /// </summary>
        public IEnumerable<DependencyContext> DependenciesReadOnly
        {
            get
            {
                foreach (var recordSubkey in Record.GetRecords(true))
                {
                    yield return DependencyContext.FromRecord(recordSubkey);
                }
            }
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        ///     Creates an operation wrapping an existing state record.
        /// </summary>
        /// <param name="operationRecord">The operation state record</param>
        /// <returns>The OperationContext record</returns>
        public static OperationContext FromRecord(IStateRecord operationRecord)
        {
            return new OperationContext(operationRecord);
        }

        public void Log(int level, string message, [CallerFilePath] string source = "",
            [CallerMemberName] string method = "", [CallerLineNumber] int lineNumber = 0)
        {
            Logger.TraceSource.Information($"DEPLOYMENT LOG | {method} | {message}");
            log.AppendLine($"{DateTime.UtcNow:O} {method}: {message}");
        }

        public OperationStatus GetStatusFromState()
        {
            return OperationType.ToStatus(State, ExecutionState, SuspendState);
        }

        public bool GetSerializedPlan(out byte[] serializedPlan)
        {
            return Record.GetValue("ExecutionSerialized", out serializedPlan) && !serializedPlan.IsNullOrEmpty();
        }

        public void SetSerializedPlan(byte[] serializedPlan)
        {
            Record.SetValue("ExecutionSerialized", serializedPlan);
        }

        public string GetLog()
        {
            return log.ToString();
        }

        /// <summary>
        ///     Enumeration of Dependencies or CMIDs for the specific operation.
        ///     In this context, there is no validation for too many Dependencies - so care will need to be taken to limit the
        ///     dependency count.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DependencyContext> GetDependencies(bool readOnly = true)
        {
            foreach (var recordSubkey in Record.GetRecords(readOnly))
            {
                yield return DependencyContext.FromRecord(recordSubkey);
            }
        }

        /// <summary>
        ///     Checks to see if a given manifest id is a dependency of this
        ///     <see cref="OperationContext" />
        /// </summary>
        /// <param name="manifestId">ManifestId</param>
        /// <returns>True if it has dependency, false if not found</returns>
        public bool HasDependency(Guid manifestId)
        {
            return Record.HasRecord(manifestId.AsString());
        }

        /// <summary>
        ///     Creates a wrapper around an existing dependency Configuration.IStateRecord
        /// </summary>
        /// <param name="manifestId">ManifestId</param>
        /// <param name="readOnly">Read-only wrapper if true</param>
        /// <param name="dependency">Dependency out parameter</param>
        /// <returns>True if successful, false if not</returns>
        public bool GetDependency(Guid manifestId, bool readOnly, out DependencyContext dependency)
        {
            try
            {
                if (!Record.GetRecord(manifestId.AsString(), readOnly, out var dependencyRecord))
                {
                    dependency = null;
                    return false;
                }

                dependency = DependencyContext.FromRecord(dependencyRecord);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                dependency = null;
                return false;
            }
        }

        /// <summary>
        ///     Gets or creates a dependency context using the supplied manifest Id
        /// </summary>
        /// <param name="manifestId">ManifestId</param>
        /// <param name="dependency">Output dependency</param>
        /// <returns>True if successful, false if not</returns>
        public bool GetOrAddDependency(Guid manifestId, out DependencyContext dependency)
        {
            try
            {
                var operationRecord = Record.GetOrCreateRecord(manifestId.AsString());
                dependency = DependencyContext.FromRecord(operationRecord);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                dependency = null;
                return false;
            }
        }

        /// <summary>
        ///     Removes dependency by this <see cref="OperationContext" />
        /// </summary>
        /// <param name="manifestId">ManifestId</param>
        /// <returns>True if found, false if not</returns>
        public bool DeleteDependency(Guid manifestId)
        {
            return Record.DeleteRecord(manifestId.AsString());
        }

        /// <summary>
        ///     Sets a resettable values within the given <see cref="OperationContext" /> and resets all related dependencies.
        /// </summary>
        public void ResetDependencies()
        {
            RelatedManifestId = Guid.Empty;
            foreach (var operationDep in Dependencies)
            {
                operationDep.OperationStatus = OperationStatus.None;
                operationDep.State = 0;
                operationDep.OperationType = OperationType;
                operationDep.LastError = 0;
                operationDep.LastErrorDesc = string.Empty;
            }
        }

        public override bool Save()
        {
            try
            {
                Record.SetValue("Log", log.ToString());

                if (SuspendState == PendingState.None)
                {
                    Record.DeleteValue("PendingTime");
                    Record.DeleteValue("WakeTime");
                }

                foreach (var dependency in Dependencies)
                {
                    dependency.Save();
                }

                return base.Save();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        ///     Suspends an operation with the given pending state and relates a manifest as the cause with optionally specifying a
        ///     wake time.
        /// </summary>
        /// <param name="pendingState"><see cref="PendingState" /></param>
        /// <param name="wakeInMs">Wake the project after specified milliseconds</param>
        /// <param name="relatedCmId">Related Manifest Id</param>
        public void Suspend(PendingState pendingState, uint wakeInMs = 0, Guid? relatedCmId = null)
        {
            SuspendStateRelatedCmId = relatedCmId;
            SuspendState = pendingState;


            var now = DateTime.UtcNow;

            SuspendedTime = now;
            if (wakeInMs > 0)
            {
                WakeTime = now.AddMilliseconds(wakeInMs);
            }
        }

        public void CreateDeploymentServices(Microsoft.Win32.SafeHandles.SafeAccessTokenHandle accessTokenHandle)
        {
            deploymentServices = new DeploymentServices(ManifestId, UserSid, accessTokenHandle);
        }

        public void SetExecutionPlan(IExecutionPlan executionPlan)
        {
            deploymentServices?.SetExecutionPlan(executionPlan);
        }

        public bool GetService<T>(out T service) where T : class
        {
            if (this is T currentType)
            {
                service = currentType;
                return true;
            }

            if (deploymentServices is T deplSvcType)
            {
                service = deplSvcType;
                return true;
            }

            service = default;

            return false;
        }

        /// <summary>
        /// Marks the operation to be deleted upon the next Close
        /// </summary>
        public bool DeleteOnClose()
        {
            return deleteOnClose = true;
        }

        /// <summary>
        /// A convenience function for setting, and optionally marking for deletion upon the next close, and closing the operation record.
        /// </summary>
        public void Close(bool delete = false)
        {
            deleteOnClose = delete;
            Dispose();
        }

        protected override void OnDispose()
        {
            IsDisposed = true;
            if (deleteOnClose && Record.Exists())
            {
                if (!OperationFlags.HasFlag(OperationFlags.Ephemeral) &&
                    !OperationFlags.HasFlag(OperationFlags.Volatile))
                {
                    Record.Delete();
                    Logger.TraceSource.Information($"Deleting operation {OperationId}");
                }
            }

            deploymentServices?.Dispose();
            base.OnDispose();
        }
    }
}
