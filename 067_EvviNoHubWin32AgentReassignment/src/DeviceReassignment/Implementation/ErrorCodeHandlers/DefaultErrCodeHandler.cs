using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    /// <summary>
    ///     Class for handling the fallback case when error returned from backend does not match default classes.
    ///     The error message and error code are returned to the agent.
    /// </summary>
    public class DefaultErrCodeHandler : IDeviceReassignmentErrorCodeHandler
    {
        private readonly ILogger<DefaultErrCodeHandler> logger;

        public DefaultErrCodeHandler(ILogger<DefaultErrCodeHandler> logger)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
        }

        /// <inheritdoc />
        public Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData)
        {
            var errorCode = (int?)reassignmentData.ErrorCode ?? 0;
            this.logger.LogError("Device reassignment failed with error code {errorCode}", errorCode);
            return Task.FromResult(new ReassignmentPublishEventData { EventMessageToPublish = reassignmentData.ErrorMessage, ErrorCode = errorCode });
        }
    }
}
