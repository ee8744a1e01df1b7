using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Configuration;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Deployment Manager operations used by the Agent plugin.
    /// </summary>
    public interface IDeploymentManager
    {
        /// <summary>
        /// Create and queue an operation for a deployment.
        /// </summary>
        /// <param name="manifestId">Deployment Manifest Id (Deployment Model Id).</param>
        /// <param name="userSid">User SID.</param>
        /// <param name="mdmAccountId"> This is the currently logged in user's MDM account. userSid can not 
        /// be SYSTEM, so the DM cannot get the MDM account from the registry like it used to. Optional.</param>
        /// <param name="type">Deployment operation type (0 = Install, 1 = Uninstall).</param>
        /// <param name="stateStore">Staging Area.</param>
        /// <param name="flags">Deployment operation flags.</param>
        /// <param name="immediate">Indicate the operation should start immediately vs schedule as a deferral.</param>
        /// <param name="wait">Wait until the operation has completed.</param>
        /// <returns>The Deployment instance Id (runtime instance), empty GUID upon failure.</returns>
        Task<Guid> CreateOperationAsync(Guid manifestId, string userSid, string mdmAccountId, OperationType type, IStateStore stateStore, OperationFlags flags, bool immediate, bool wait);

        Task<bool> RunAsync(CancellationToken cancellationToken);

        Task<bool> StopAsync();

        /// <summary>
        /// Sets the callback that will track transactional operation and execution plan state.
        /// </summary>
        /// <param name="eventsCallback">A callback interface.  Set to null to remove a previously advised interface.</param>
        void Advise(IDeploymentManagerEvents eventsCallback);

        /// <summary>
        /// Sends a signal interrupt to the DM Run thread.
        /// </summary>
        void SignalSystemChange();

        /// <summary>
        /// Queries for the next deployment on the operation queue.
        /// </summary>
        /// <param name="executionPlan">The next execution plan.</param>
        /// <param name="context">The next operation context.</param>
        /// <returns>True if a deployment was available.</returns>
        bool GetNextOperation(out IExecutionPlan executionPlan, out OperationContext context);

        Task<(bool, IExecutionPlan, int, bool)> CreateExecPlanAsync(OperationContext context);

        IEnumerable<OperationContext> GetOperationContexts(bool readOnly = false);
    }
}
