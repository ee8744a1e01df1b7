/*
 * Handles error code 1004, an HMAC failure from the authorize endpoint. It awaits the HMAC
 * auto-recovery routine and then returns event data with the failure message and code. Because
 * recovery is awaited first, the caller gets the data only after recovery has finished. An
 * exception thrown by recovery propagates out, and no event data is returned. Console publishing
 * and the event type keep their defaults.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Hmac;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    public class HmacFailedErrorCodeHandler : IDeviceReassignmentErrorCodeHandler
    {
        private readonly IHmacAutoRecoveryHandler hmacAutoRecoveryHandler;
        private readonly ILogger<HmacFailedErrorCodeHandler> logger;

        public HmacFailedErrorCodeHandler(IHmacAutoRecoveryHandler hmacAutoRecoveryHandler,
            ILogger<HmacFailedErrorCodeHandler> logger)
        {
            Enforce.NotNull(hmacAutoRecoveryHandler, nameof(hmacAutoRecoveryHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.hmacAutoRecoveryHandler = hmacAutoRecoveryHandler;
            this.logger = logger;
        }

        public async Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData)
        {
            logger.LogWarning($"device reassignment : Trying to recover from error code 1004 (hmac failure) from device reassignment authorize endpoint.");

            // ConfigureAwait(false) lets the rest of the method run without returning to the
            // caller's synchronization context.
            await hmacAutoRecoveryHandler.HmacAutoRecoveryAsync().ConfigureAwait(false);

            logger.LogInformation($"device reassignment : Hmac recovery completed.");

            string eventMessage = "Hmac authorization failed.";

            // The ErrorCode matches the 1004 named in the log messages above.
            var reassignmentPublishEventData = new ReassignmentPublishEventData
            {
                EventMessageToPublish = eventMessage,
                ErrorCode = 1004
            };

            return reassignmentPublishEventData;
        }
    }
}
