using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment.Runtime;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Exposes methods to create and manage operations.
    /// </summary>
    public interface IOperationQueue : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this queue object has been released.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        bool IsDisposed
        {
            get;
        }

        /// <summary>
        /// Creates the execution plan asynchronous.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>asynchronous task to create execution plan</returns>
        Task<ValueTuple<bool, IExecutionPlan, Int32, bool>> CreateExecPlanAsync(OperationContext context);

        /// <summary>
        /// Gets the next operation to run.
        /// </summary>
        /// <param name="executionPlan">Returns an execution plan object for the next operation to run.</param>
        /// <param name="context">Returns the operation context for the next operation to run.</param>
        /// <returns>Returns <c>true</c> if there is an operation to run; otherwise <c>false</c>.</returns>
        bool GetNextOperation(out IExecutionPlan executionPlan, out OperationContext context);

        /// <summary>
        /// Gets a list of all operation contexts.
        /// </summary>
        /// <param name="readOnly">Indicates whether all operations are to be
        /// retrieved (<c>false</c>) or only the execuables (<c>true</c>).</param>
        /// <returns>Returns a list of operation context.</returns>
        /// <remarks>If <paramref name="readOnly"/> is <c>true</c>, the value context
        /// will be created from the shared memory, ignoring any updates by other
        /// client processes. In addition to the input from the caller as of <paramref name="readOnly"/>
        /// the operation owner will also be checked against the instance owner, which
        /// currently is the LOCALSYSTEM account. All operations that were created by
        /// other users, will not be listed.
        /// If <paramref name="readOnly"/> is <c>false</c>, the requesting process will
        /// create a share lock on the entire queue, and all record read after the call
        /// remain untouched by any other process until the shared operations queue is
        /// released. If any other process holds a lock on the entire shared operations
        /// queue or any operation within it, the caller will block until the queue is
        /// available.</remarks>
        System.Collections.Generic.IEnumerable<OperationContext> GetOperationContexts(bool readOnly = false);

        /// <summary>
        /// Called after the DM device has executed the install/update/uninstall command.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="stateCode">HRESULT state code.</param>
        Task OnAfterExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// Called after the rollback of an application.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        void OnAfterRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// Called before the DM device executes the install/update/uninstall command.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="stateCode">HRESULT state code.</param>
        Task OnBeforeExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// Called when the deployment has reached its final state.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="stateCode">HRESULT state code.</param>
        Task OnDeploymentFinalStateAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// Called when the application content download has failed.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="cmId">Content manifest identifier.</param>
        /// <param name="status">Status code.</param>
        /// <returns>Returns <c>true</c> if the client should try to roll back the deployment; otherwise <c>false</c>.</returns>
        bool OnDownloadFailed(IExecutionPlan executionPlan, Guid dmId, Guid cmId, uint status);

        /// <summary>
        /// Called when the application content download progresses.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="contentId">Content identifier.</param>
        /// <param name="bytesTransferred">Number of bytes read/transfered.</param>
        /// <param name="bytesTotal">Number of bytes to read/transfer.</param>
        /// <param name="sourceType">Structure of the content manifest being downloaded.</param>
        /// <param name="sourceUrl">Url of the source where the content is being downloaded from</param>
        void OnDownloadProgress(IExecutionPlan executionPlan, Guid contentId, UInt64 bytesTransferred, UInt64 bytesTotal, EvviNo.Hub.HubApi.Apps.SourceType sourceType, string sourceUrl);

        /// <summary>
        /// Called when the agent defers the execution of the application.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <returns>Returns <c>true</c> if the deferred execution succeeded; otherwise <c>false</c>.</returns>
        bool OnExecutionDeferral(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Called when running the application has failed.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="retryInterval">Retry interval in minutes.</param>
        /// <param name="retryCount">Retry count.</param>
        /// <param name="status">Status code.</param>
        /// <returns>Returns <c>true</c> if the client should try to roll back; otherwise <c>false</c>.</returns>
        bool OnExecutionFailed(IExecutionPlan executionPlan, Guid dmId, uint retryInterval, uint retryCount, uint status);

        /// <summary>
        /// Called when running the application has failed non-gracefully.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="isDependency">Indicates if the error refers to an appl or a dependent application.</param>
        /// <param name="error">Error code.</param>
        /// <param name="errorDesc">Additional error text (optional).</param>
        void OnFatalError(IExecutionPlan executionPlan, Guid dmId, bool isDependency, Int32 error, string errorDesc);

        /// <summary>
        /// Called when the first detection for the application has failed.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <returns>Returns <c>true</c> if the client should try to roll back the deployment; otherwise <c>false</c>.</returns>
        bool OnFirstDetectionFailed(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Called when the first detection for the application succeeded.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="isDependency">Indicates if the error refers to an appl or a dependent application.</param>
        /// <param name="isInstallOp">Indicates if a specified operation is an install or an uninstall operation</param>
        /// <returns>Returns <c>true</c> if the client should try to roll back the deployment; otherwise <c>false</c>.</returns>
        bool OnFirstDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId, bool isDependency, bool isInstallOp);

        /// <summary>
        /// Called when the agent is about to prepare the application for execution.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        void OnInitializing(IExecutionPlan executionPlan);

        /// <summary>
        /// Asks the agent whether it is allowed to install as a user, asking for an elevation
        /// if it isn't.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>Returns <c>true</c> to allow a user install or <c>false</c> otherwise.</returns>
        bool OnQueryAllowUserInstall(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent needs to check if Download is currently allowed for the App
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>Returns <c>true</c> or <c>false</c>.</returns>
        bool OnQueryCanDownload(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent needs to check if execution is currently allowed for the App
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="isDependency">Indicates if the app is a dependency or an actual app.</param>
        /// <returns>Returns <c>true</c> or <c>false</c>.</returns>
        Task<bool> OnQueryCanExecuteAsync(IExecutionPlan executionPlan, bool isDependency);

        /// <summary>
        /// Returns whether or not to hide notifications for the app being deployed.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>true if notifications should be hidden.</returns>
        bool OnQueryHideNotifications(IExecutionPlan executionPlan);

        /// <summary>
        /// Asks the agent about the amount of installs allowed for a dependency.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <returns>Returns the amount of install attempts for the dependency.</returns>
        uint OnQueryDependencyInstallCount(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Asks the agent to retrieve a client service singleton.
        /// </summary>
        /// <typeparam name="T">Interface type of the requested service.</typeparam>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="service">Client service or <c>null</c> if the type cannot be resolved.</param>
        /// <returns>Returns <c>true</c> if the service is available; otherwise <c>false</c>.</returns>
        bool OnQueryDeploymentServices<T>(IExecutionPlan executionPlan, out T service) where T : class;

        /// <summary>
        /// Asks the agent about the amount of installs allowed in a sequence.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>Returns the amount of install attempts for an app.</returns>
        uint OnQueryInstallCount(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent asks whether the app is required. This can
        /// be disabled by asking for a dependencies operation.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>Returns <c>true</c> if app is required install; otherwise <c>false</c>.</returns>
        bool OnQueryIsRequiredApp(IExecutionPlan executionPlan);

        /// <summary>
        /// Asks the agent for the dependencies referenced by the application.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dependencies">Returns the identifiers of the referenced dependencies.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool OnQueryReferencedDependencies(IExecutionPlan executionPlan, out System.Collections.Generic.IEnumerable<Guid> dependencies);

        /// <summary>
        /// Called when the agent asks whether the deployment should be rolled back or not.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>Returns <c>true</c> if the deployment should be rolled back; otherwise <c>false</c>.</returns>
        bool OnQueryAllowRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// Asks whether the agent should reboot, leave the system be or shut it down.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="performReboot">Perform/Skip the reboot step when continue is true.</param>
        /// <returns>Returns <c>true</c> if the deployment can continue; otherwise <c>false</c>.</returns>
        bool OnRebootRequired(IExecutionPlan executionPlan, Guid dmId, bool performReboot);

        /// <summary>
        /// Asks the agent for the suspend state of the deployment.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <returns>suspend state.</returns>
        PendingState OnQuerySuspendState(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent is about to start the application operation.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        Task OnStartExecutingAsync(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent is about to start rolling back a deployment operation.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        void OnStartRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent has finished the application operation.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        Task OnStopExecutingAsync(IExecutionPlan executionPlan);

        /// <summary>
        /// Called when the agent is about to stop rolling back a deployment operation.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        void OnStopRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// Called as part of deliver of async events - state of app has changed between failed, etc
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="dmId">DM device identifier.</param>
        /// <param name="state">State code.</param>
        Task OnSyncContextAsync(IExecutionPlan executionPlan, Guid dmId, UInt32 state);


        /// <summary>
        /// Called as part of on demand cache update.
        /// </summary>
        /// <param name="executionPlan">Current execution plan.</param>
        /// <param name="appId">Application Id.</param>
        /// <param name="isInstalled">True if the app is installed.</param>
        /// <param name="targetSid">SID of the user targeted by the deployment.</param>
        Task OnHubCacheAppUpdateAsync(IExecutionPlan executionPlan, string appId, bool isInstalled, System.Security.Principal.SecurityIdentifier targetSid);

        /// <summary>
        /// Starts initialization and performs all operations in the queue.
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        Task<bool> RunAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Starts initialization and performs all operations in the queue.
        /// </summary>
        /// <param name="wait">if <c>true</c>, the call will block until all operations in the queue are processed.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        Task<bool> RunAsync(bool wait);

        /// <summary>
        /// Stops executing operations.
        /// </summary>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        Task<bool> StopAsync();

        /// <summary>
        /// Creates an deployment operation and schedules it (and all dependencies) for execution.
        /// </summary>
        /// <param name="manifestId">Deployment manifest id (or <c>Guid.Empty</c>).</param>
        /// <param name="userSid">User identifier (SID) string; must not be <c>null</c> for per-user operations.</param>
        /// <param name="mdmAccountId">MDM provider account id string.</param>
        /// <param name="type">Identifies the operation to create: <see cref="OperationType.Install"/>, <see cref="OperationType.Update"/>, <see cref="OperationType.Remove"/>.</param>
        /// <param name="stateStore">User or device based state store with the app definition.</param>
        /// <param name="flags">Operation flags identifying the operation to create; ignored for <see cref="OperationType.Remove"/>.</param>
        /// <param name="immediate">if <c>true</c>, the call will block until all operations in the queue are processed.</param>
        /// <param name="wait">Allow synchronous install of applications, e.g. initial/first enroll.</param>
        /// <returns>Returns the identifier of the created operation.</returns>
        Task<Guid> CreateOperationAsync(Guid manifestId, string userSid, string mdmAccountId, OperationType type, IStateStore stateStore, OperationFlags flags, bool immediate, bool wait);
    }
}
