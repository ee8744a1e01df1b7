using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Deployment.Runtime;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Callback interface through which runtime and deployment actions and events are forwarded from an execution plan.
    /// </summary>
    /// <remarks>
    /// Callback methods should return immediately, as the plan will not continue execution until the callback completes.
    /// </remarks>
    public interface IExecutionPlanCallback
    {
        /// <summary>
        /// An execution plan synchronization event callback.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="stateCode">Indicates the stage of deployment, 0 immediate, 1 deferral.</param>
        Task OnSyncContextAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// A request for access to one of the plan's services.
        /// </summary>
        /// <typeparam name="T">Generic service type.</typeparam>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="service">The sought service.</param>
        /// <returns>True if the requested service was found, <paramref name="service"/> will be valid.</returns>
        bool OnQueryDeploymentServices<T>(IExecutionPlan executionPlan, out T service) where T : class;

        /// <summary>
        /// Event signalling the beginning of the first block that will execute, either Install or Uninstall.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        Task OnStartExecutingAsync(IExecutionPlan executionPlan);

        /// <summary>
        /// Event signalling the completion of the last block item, either Install or Uninstall.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        Task OnStopExecutingAsync(IExecutionPlan executionPlan);

        /// <summary>
        /// Event signalling the beginning of rollback processing without warning. The dmID of the root process
        /// is applied in the handler.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        void OnStartRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// Event signalling the completion of rollback processing without a following event.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        void OnStopRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// Event supplying that rollback processing has completed.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        void OnAfterRollback(IExecutionPlan executionPlan);

        /// <summary>
        /// An 'after execution' processing event callback.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="stateCode">Indicates the stage of deployment, 0 immediate, 1 deferral.</param>
        Task OnAfterExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// A 'before execution' processing event callback.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="stateCode">Indicates the stage of deployment, 0 immediate, 1 deferral.</param>
        Task OnBeforeExecutionAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// Called after the EXECUTION_STATE_COMPLETED_STATE is written to the database. This typically occurs
        /// after OnAfterExecution is triggered with other continued processing.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="stateCode">Indicates the stage of deployment, 0 immediate, 1 deferral.</param>
        Task OnDeploymentFinalStateAsync(IExecutionPlan executionPlan, Guid dmId, uint stateCode);

        /// <summary>
        /// Event signalling that an execution item wishes to delay execution.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <returns>True if the deferral succeeded.</returns>
        bool OnExecutionDeferral(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Event signalling that the exection item wishes to reboot the system.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="performReboot">Perform silent reboot.</param>
        /// <returns>True if the reboot succeeded.</returns>
        bool OnRebootRequired(IExecutionPlan executionPlan, Guid dmId, bool performReboot);

        /// <summary>
        /// Event signalling that a fatal error has occurred during processing.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="isDependency">True if the manifest is for a dependent relationship, else a primary bundle item.</param>
        /// <param name="error">Error hresult or win32 return code.</param>
        /// <param name="errorDesc">Error description.</param>
        void OnFatalError(IExecutionPlan executionPlan, Guid dmId, bool isDependency, int error, string errorDesc);

        /// <summary>
        /// Checks if it is possible to download content, external network to asset state store.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>True if download is possible.  A false value here will mark the deployment as failed.
        /// Should only return true if the network is confirmed, not doing so will result in aggressive retries 
        /// and queue starvation to the installation sequence.</returns>
        bool OnQueryCanDownload(IExecutionPlan executionPlan);

        /// <summary>
        /// Determines if content should be downloaded again after the HTTP operation fails.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment Manifest Id.</param>
        /// <param name="cmId">Content manifest Id.</param>
        /// <param name="status">Indicates if download was aborted by network, by the BITS job or WinHTTP client.</param>
        /// <returns>True if download should be attempted again.</returns>
        /// <remarks>If DownloadPolicy "attempts in" element was <c>bits</c> then the response to this callback
        /// indicates if BITS should be used again to download the content.</remarks>
        bool OnDownloadFailed(IExecutionPlan executionPlan, Guid dmId, Guid cmId, uint status);

        /// <summary>
        /// Determines if the Win32 / Hub deployment plan can continue.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="isDependency">True if the manifest is for a dependent relationship, else a primary bundle item.</param>
        /// <returns>True if the plan can proceed.</returns>
        Task<bool> OnQueryCanExecuteAsync(IExecutionPlan executionPlan, bool isDependency);

        /// <summary>
        /// Determines if the execution plan must suspend.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>PendingSuspend if the plan must suspend.</returns>
        PendingState OnQuerySuspendState(IExecutionPlan executionPlan);

        /// <summary>
        /// Determines if retry is allowed when a user or non admin token attempts installation.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>True if the flag indicating allow user retry was found in the execution plan operation context flags.</returns>
        bool OnQueryAllowUserInstall(IExecutionPlan executionPlan);

        /// <summary>
        /// Determines if the app is required.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>True if the flag indicating required app status was found in the execution plan operation context flags.</returns>
        bool OnQueryIsRequiredApp(IExecutionPlan executionPlan);

        /// <summary>
        /// Determines if notifications should be hidden.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>True if the flag indicating hide notifications was found in the execution plan operation context flags.</returns>
        bool OnQueryHideNotifications(IExecutionPlan executionPlan);

        /// <summary>
        /// Retrieves the policy number of install retries.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>0 As default or the parsed Int from the policy file install retry count element.</returns>
        uint OnQueryInstallCount(IExecutionPlan executionPlan);

        /// <summary>
        /// Retrieves the policy number of install retries.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId"> The Deployment Manifest Id of the plan.</param>
        /// <returns>0 As default or the parsed Int from the policy file install retry count element.</returns>
        uint OnQueryDependencyInstallCount(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Queries for any dependencies that this execution plan references.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dependencies">The read result set of manifests referenced.</param>
        /// <returns>True if the result set has any items, or if there are none.</returns>
        bool OnQueryReferencedDependencies(IExecutionPlan executionPlan, out IEnumerable<Guid> dependencies);

        /// <summary>
        /// Determines if rollback is allowed.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>True if the flag indicating allow rollback was found in the execution plan operation context flags.</returns>
        bool OnQueryAllowRollback(IExecutionPlan executionPlan);
        
        /// <summary>
        /// Called when the execution phase fails and the framework determines a retry is appropriate,
        /// according the execution flags info to apply retry policy. May occur when user or non administrative tokens are used.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <param name="retryInterval">Retry interval in minutes.</param>
        /// <param name="retryCount">Retry count.</param>
        /// <param name="status">Status code.</param>
        /// <returns>True if callback handled the event (and reinstall requested), false otherwise to end installation.</returns>
        bool OnExecutionFailed(IExecutionPlan executionPlan, Guid dmId, uint retryInterval, uint retryCount, uint status);

        /// <summary>
        /// Called after a first detection attempt occurs, indicating an initial failure.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns>True if callback handled the event (if the app is required and redeploy is requested).</returns>
        bool OnFirstDetectionFailed(IExecutionPlan executionPlan, Guid dmId);   

        /// <summary>
        /// Called after a first detection attempt occurs, indicating a successful detection.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <param name="isDependency">The operation plan is for dependencies.</param>
        /// <param name="isInstallOp">The operation plan is for installation operations.</param>
        /// <returns>True if callback handled the event. If isDependency is false error return is an noop.</returns>
        bool OnFirstDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId, bool isDependency, bool isInstallOp);

        /// <summary>
        /// Called after a second detection attempt occurs, indicating a successful detection. This is similar to the
        /// first detection scenarion, but a second detection is called if an update restart is required by an operation.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns>True if callback handled the event. If isDependency is false error return is an noop.</returns>
        bool OnFinalDetectionSucceeded(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Perform a policy assumption if the app was never tracked in the database.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns>True if callback handled the event (if the app is not required and assume treatment is requested).</returns>
        bool OnAssumeManaged(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Perform operations before the plan has an operation context assigned. Triggered from CreateExecPlanAsync.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        void OnInitializing(IExecutionPlan executionPlan);

        /// <summary>
        /// Relays data download progress to the callback object if the execution plan presents a download event sink.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="contentId">Content manifest Id.</param>
        /// <param name="bytesTransferred">Total data transferred to this point of the download.</param>
        /// <param name="bytesTotal">Expected total bytes of the request. May be unknown on downloads from hubbed content servers (withuot knowledge of Content-Length from the web server)</param>
        /// <param name="sourceType">HubSDK object representing downloaded content (App/Blob)</param>
        /// <param name="sourceUrl">The download url</param>
        void OnDownloadProgress(IExecutionPlan executionPlan, Guid contentId, ulong bytesTransferred, ulong bytesTotal, SourceType sourceType, string sourceUrl);

        /// <summary>
        /// Retrieves the current hub settings cache that contains header XML for challenges.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <returns>Refreshed hub app dependencies and block custom options.</returns>
        Task<RefreshAppDetailsResult> OnUrlTokenExpiredAsync(IExecutionPlan executionPlan);

        /// <summary>
        /// Checks the app state store for the install state of the app deployment.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns>True if the flag indicating installed app status was found in the execution plan operation context flags.</returns>
        bool OnQueryIsInstalled(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Checks the app state store for the install state of the app dependency.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns>True if the flag indicating installed app status was found in the execution plan operation context flags.</returns>
        bool OnQueryDependencyIsInstalled(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Determines the last detection time of the app.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns>The timestamp of the last detection attempt.</returns>
        DateTime OnQueryLastDetectionTime(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Callback indicating the detection succeeded or failed for a dependency item (for update only).
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <param name="isInstalled">Dependency detection succeeded.</param>
        void OnDependencyDetectionStateUpdated(IExecutionPlan executionPlan, Guid dmId, bool isInstalled);

        /// <summary>
        /// Callback indicating the detection succeeded or failed for a dependency item (for update only).
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <param name="isInstalled">Dependency detection succeeded.</param>
        void OnDependencyDetectionCompleted(IExecutionPlan executionPlan, Guid dmId, bool isInstalled);

        /// <summary>
        /// Callback indicating the root dependent has failed to install/be present.
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="dmId">Deployment manifest id.</param>
        /// <returns><c>true</c> if the plugin produces further actions from the event, else <c>false</c> to let the execution DM event loop stop the operation.</returns>
        Task<bool> OnRequiredAppDetectionFailedAsync(IExecutionPlan executionPlan, Guid dmId);

        /// <summary>
        /// Notification to the execution plan that the hub cache having apps contains the status of an app
        /// </summary>
        /// <param name="executionPlan">The project execution plan.</param>
        /// <param name="appId">The registry application Id.</param>
        /// <param name="isInstalled">true or false</param>
        /// <param name="targetSid">The security Id of the user to which the app state applies.</param>
        Task OnHubCacheAppUpdateAsync(IExecutionPlan executionPlan, string appId, bool isInstalled, SecurityIdentifier targetSid);
    }
}
