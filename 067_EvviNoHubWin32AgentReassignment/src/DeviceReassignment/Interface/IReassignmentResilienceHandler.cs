using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    /// <summary>
    /// Represents the interface of the class used to attempt automatic reassignment after agent restart.
    /// </summary>
    public interface IReassignmentResilienceHandler
    {
        /// <summary>
        /// Starts the reassignment attempts.
        /// </summary>
        /// <param name="trigger">The trigger associated with this reassignment attempt.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>Task</returns>
        Task StartReassignmentAttemptsAsync(Trigger trigger, CancellationToken token);

        /// <summary>
        /// Cancels the reassignment attempts.
        /// </summary>
        void CancelReassignmentAttempts();

        /// <summary>
        /// Event indicating the attempt processing is complete.
        /// </summary>
        event Action OnComplete;

        /// <summary>
        /// Performs any operation required when a successful reassignment is done.
        /// </summary>
        void HandleReassignmentComplete();
    }
}
