using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines an execution plan for application content that contains all the necessary execution records,
    /// services and callbacks to perform installation or uninstallation of some content.
    /// </summary>
    /// <remarks>
    /// Execution plan data and not its status, can be serialized and deserialized to be sent to a container or
    /// plugin.
    /// </remarks>
    public interface IExecutionPlan : IServiceProvider, IDisposable
    {
        /// <summary>
        /// Gets the Id of the execution plan.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Gets or sets the session instance's execution status object.  Providers can use this
        /// to store plugin history or other data. For a block item, by serialization 
        /// and deserialization, it is used to translate from AsyncStatus of the operating system to a HUB exit code. On subsequent asynchronous
        /// operation, the current status and results can be retrieved and not the last state forwarded.
        /// Plugins provide the implementation.
        /// </summary>
        ExExecStatus ExStatus { get; set; }

        /// <summary>
        /// Gets the execution plan's callback interface.  Used by all items associated with the plan.
        /// </summary>
        /// <returns>
        /// May be null if the caller is not asking for callbacks during execution.
        /// </returns>
        IExecutionPlanCallback GetCallback();

        /// <summary>
        /// Serialize the execution plan to an optionally encrypted byte array.
        /// </summary>
        /// <returns>A byte representation used to transport the execution plan in and out of processes.</returns>
        byte[] Serialize();

        /// <summary>
        /// Deserialize the execution plan from an optionally encrypted byte array.
        /// </summary>
        /// <param name="bytes">Execution plan binary representation.</param>
        /// <returns>True if the plan was deserialized successfully, else it cannot be used.</returns>
        bool Deserialize(byte[] bytes);

        /// <summary>
        /// Gets an execution object for the given record.
        /// </summary>
        /// <param name="executionRecord">An execution record containing actions to perform.</param>
        /// <returns>An execution item or no item (for executions that are not supported).</returns>
        IExecutionItem GetExecution(ExecutionRecord executionRecord);

        /// <summary>
        /// Gets the next execution in the plan (forward iteration).
        /// </summary>
        /// <param name="execution">The read execution object for ongoing processing.</param>
        /// <returns>True if the next execution item can be returned.</returns>
        bool GetNextExecution(out IExecutionItem execution);

        /// <summary>
        /// Sets the execution case to the values of the FSM current state.  Life cycle events like: a method
        /// called before execution, or a method called after the execution object has completed will alter the
        /// state of the FSM.
        /// </summary>
        /// <param name="execution">The execution context containing action type, case, etc.</param>
        Task OnBeforeExecutionAsync(IExecutionItem execution);

        /// <summary>
        /// Receives notification that an execution has completed.
        /// </summary>
        /// <param name="execution">The current execution under the plan.</param>
        /// <param name="allowRollback">Allow roll back at this time.</param>
        /// <returns>A task.</returns>
        Task OnAfterExecutionAsync(IExecutionItem execution, bool allowRollback = true);

        /// <summary>
        /// Receives notification that a rollback of the provided item is about to occur.
        /// </summary>
        /// <param name="execution">The current execution under the plan.</param>
        void OnBeforeRollback(IExecutionItem execution);

        /// <summary>
        /// Receives notification that a a rollback of the provided item has occurred.
        /// </summary>
        /// <param name="execution">The current execution under the plan.</param>
        void OnAfterRollback(IExecutionItem execution);

        /// <summary>
        /// Notification to the execution plan that the hub cache having apps contains the status of an app
        /// </summary>
        /// <param name="execution">The current execution under the plan.</param>
        /// <param name="appId">The registry application Id.</param>
        /// <param name="isInstalled">true or false</param>
        /// <param name="targetSid">The security Id of the user to which the app state applies.</param>
        Task OnHubCacheAppUpdateAsync(IExecutionItem execution, string appId, bool isInstalled, SecurityIdentifier targetSid);

        /// <summary>
        /// Gets the record used when rolling back a transaction in case of execution item failure when committing.
        /// </summary>
        /// <param name="execution">The current execution under the plan.</param>
        /// <returns>True if the operation can perform the roll back.</returns>
        bool GetNextRollbackExecution(out IExecutionItem execution);

        /// <summary>
        /// Sets an asynchronous event to be signalled or checked indicating transactional block item completion.
        /// </summary>
        /// <param name="eventHandle">A wait event object.</param>
        void SetControlEvent(EventWaitHandle eventHandle);

        /// <summary>
        /// Determines the SID of the user deploying the execution plan.
        /// </summary>
        /// <param name="isDependency"> Flag if plan represents a dependent deployment.</param>
        /// <param name="sid">The output SecurityIdentifier representing user deploying the plan.</param>
        /// <returns>True if the security Id was found.</returns>
        bool GetDeploymentUser(bool isDependency, out SecurityIdentifier sid);

        /// <summary>
        /// Request plan execution suspend. Should only occur if returned from OnSuspendRequested is 'PendingSuspend'.
        /// Plan subclass should callback the framework's Libary plan SuspendAsync.
        /// </summary>
        void Suspend();

        /// <summary>
        /// End the execution plan as abortive.
        /// </summary>
        void Abort();

        /// <summary>
        /// Resumes a suspended plan.  Should only occur if returned from OnResumeRequested is 'PendingResume'.
        /// Starts from the very beginning, unsatified conditions in the case of an install should prevent 
        /// further actions, else overwrites install on the originally determined target if detection conditions still not satisfied.
        /// </summary>
        Task ResumeAsync();

        /// <summary>
        /// Gets the current state of the plan.
        /// </summary>
        /// <returns>Plan state.</returns>
        ExecutionPlanState GetState();

        /// <summary>
        /// Tests against the plan state for not having started execution.
        /// </summary>
        /// <returns>True if the plan has not yet executed.</returns>
        bool IsUnstarted();

        /// <summary>
        /// Tests against the plan state for being currently running.
        /// </summary>
        /// <returns>True if the plan is currently running.</returns>
        bool IsRunning();

        /// <summary>
        /// Tests against the plan state for having completed, suspended, or being aborted.
        /// </summary>
        /// <returns>True if the plan is not currently running.</returns>
        bool IsCompleted();

        /// <summary>
        /// Tests against the plan state being suspended.
        /// </summary>
        /// <returns>True if the plan is suspended.</returns>
        bool IsSuspended();

        /// <summary>
        /// Tests against the plan state for being aborted while running, suspended, or pending suspend.
        /// </summary>
        /// <returns>True if an aborted state was found.</returns>
        bool IsAborted();
    }
}
