/*
 * Recovers from backend error 8170 by refreshing all agent settings from the settings endpoint,
 * then returns an event with code 8170 whose message names the client-side unique attribute. The
 * event is built only after the refresh has been awaited. If the refresh throws, the exception
 * reaches the caller and no event is returned.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    /// <summary>
    ///     Class for handling the domain user attribute mismatch error code for device reassignment.
    ///     Upon receiving this error code, the agent would fetch and save all the agent settings.
    /// </summary>
    public class DomainUserAttributeMismatchErrorCodeHandler : IDeviceReassignmentErrorCodeHandler
    {
        private readonly IAgentSettingsHandler protectionAgentSettingsHandler;
        private readonly ILogger<DomainUserAttributeMismatchErrorCodeHandler> logger;

        public DomainUserAttributeMismatchErrorCodeHandler(IAgentSettingsHandler protectionAgentSettingsHandler, ILogger<DomainUserAttributeMismatchErrorCodeHandler> logger)
        {
            Enforce.NotNull(protectionAgentSettingsHandler, nameof(protectionAgentSettingsHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.protectionAgentSettingsHandler = protectionAgentSettingsHandler;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData)
        {
            this.logger.LogWarning("device reassignment : Trying to recover from error code 8170 (domain attribute mismatch) from device reassignment authorize endpoint.");
            // ConfigureAwait(false) lets the rest of the method run on any thread; nothing after
            // this line needs the caller's context.
            await this.protectionAgentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync().ConfigureAwait(false);
            this.logger.LogInformation("device reassignment : Fetch and save all agent settings completed");
            // UniqueAttributeName is inserted as it stands; a null name becomes an empty value,
            // giving "ClientSideDoaminUserUniqueAttribute:." at the end of the message.
            var errMsg = $"Device reassignment has not been completed because of domain user attribute mismatch. " +
                $"ClientSideDoaminUserUniqueAttribute:{reassignmentData.UniqueAttributeName}.";
            return new ReassignmentPublishEventData { EventMessageToPublish = errMsg, ErrorCode = 8170 };
        }
    }
}
