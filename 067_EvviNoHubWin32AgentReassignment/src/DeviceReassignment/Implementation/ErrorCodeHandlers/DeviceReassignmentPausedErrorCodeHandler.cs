/*
 * Handles the backend's "reassignment paused" answer by cancelling pending reassignment retries
 * through the injected resilience handler and returning an event with a fixed message and code
 * 8185. The incoming reassignment data is not read, so every call returns the same event.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    /// <summary>
    ///     Class for handling the paused error code for device reassignment.
    ///     Upon receiving this error code the agent would mark the reassignment as paused and stop the retry attempts.
    /// </summary>
    public class DeviceReassignmentPausedErrorCodeHandler : IDeviceReassignmentErrorCodeHandler
    {
        private readonly IReassignmentResilienceHandler resilienceHandler;
        private readonly ILogger<DeviceReassignmentPausedErrorCodeHandler> logger;

        public DeviceReassignmentPausedErrorCodeHandler(
            IReassignmentResilienceHandler resilienceHandler,
            ILogger<DeviceReassignmentPausedErrorCodeHandler> logger)
        {
            Enforce.NotNull(resilienceHandler, nameof(resilienceHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.resilienceHandler = resilienceHandler;
            this.logger = logger;
        }

        /// <inheritdoc />
        public Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData)
        {
            this.logger.LogWarning("device reassignment : Trying to recover from error code 8185 (reassignment paused) from device reassignment authorize endpoint.");
            // The method is not async, so an exception thrown while cancelling propagates straight
            // to the caller instead of being returned as a faulted task.
            this.resilienceHandler.CancelReassignmentAttempts();
            this.logger.LogInformation("device reassignment : Device reassignment is paused.");
            var errorMessage = "Reassignment is paused for the device.";
            // The code 8185 is set here as a literal rather than taken from
            // reassignmentData.ErrorCode; it matches the code named in the warning log above.
            return Task.FromResult(new ReassignmentPublishEventData { EventMessageToPublish = errorMessage, ErrorCode = 8185 });
        }
    }
}
