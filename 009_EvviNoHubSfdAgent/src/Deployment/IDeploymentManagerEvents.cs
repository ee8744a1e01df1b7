using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides an asynchronous callback through which the Deployment Manager can notify when an event occurs
    /// during an execution plan's lifetime.
    /// </summary>
    public interface IDeploymentManagerEvents
    {
        /// <summary>
        /// Deployment event callback.
        /// </summary>
        /// <param name="context">The context of the operation.</param>
        /// <param name="eventId">The event Id.</param>
        /// <param name="dmId">The Deployment Manifest Id.</param>
        /// <param name="stateCode">Event specific state.</param>
        /// <returns>A task.</returns>
        Task OnEventAsync(OperationContext context, ExecutionPlanEventId eventId, Guid dmId, uint stateCode);

        /// <summary>
        /// Queries if a wait operation can proceed under the provided conditions.
        /// </summary>
        /// <param name="context">The context of the operation.</param>
        /// <param name="eventId">The event Id.</param>
        /// <param name="waitMs">The number of milliseconds the DM has queued up to wait/sleep.</param>
        /// <returns>True to allow the wait, false to cancel it.</returns>
        bool CanWait(OperationContext context, ExecutionPlanEventId eventId, int waitMs);
    }
}
