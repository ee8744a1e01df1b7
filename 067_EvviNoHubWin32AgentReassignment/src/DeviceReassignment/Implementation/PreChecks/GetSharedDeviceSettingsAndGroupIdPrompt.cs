/*
 * Pre-reassignment check that makes sure shared-device settings are present locally, then decides
 * whether a group code prompt is needed. Settings are fetched and saved only when the handler
 * reports they have not been fetched yet. A failed fetch ends the check unsuccessfully with an
 * event message. The prompt flag is read from stored settings into the context, where it can also
 * mark the reassignment as interactive for later steps. Exceptions are logged and produce the same
 * failure message.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PreChecks
{
    using VELVEREN.Win32.Utilities;
    using Core.Business;

    #region Class: GetSharedDeviceSettingsAndGroupIdPrompt

    internal class GetSharedDeviceSettingsAndGroupIdPrompt : IPreReassignmentCheck
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly ILogger<GetSharedDeviceSettingsAndGroupIdPrompt> logger;

        public GetSharedDeviceSettingsAndGroupIdPrompt(
            IAgentSettingBusiness agentSettingBusiness,
            IAgentSettingsHandler agentSettingsHandler,
            ILogger<GetSharedDeviceSettingsAndGroupIdPrompt> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(agentSettingsHandler, nameof(agentSettingsHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.agentSettingBusiness = agentSettingBusiness;
            this.agentSettingsHandler = agentSettingsHandler;
            this.logger = logger;
        }

        public async Task<ReassignmentResult> RunAsync(ReassignmentContext context, CancellationToken token)
        {
            // EventData is created up front so every failure path can set its message; IsSuccess
            // stays false until the final success path.
            ReassignmentResult precheckResult = new ReassignmentResult() { EventData = new ReassignmentPublishEventData() };
            try
            {
                token.ThrowIfCancellationRequested();

                // The doubled braces leave {GetSharedDeviceSettingsAndGroupIdPrompt} in the text
                // as a log template placeholder, which the nameof argument fills.
                logger.LogDebug($"Executing {{{nameof(GetSharedDeviceSettingsAndGroupIdPrompt)}}}", nameof(GetSharedDeviceSettingsAndGroupIdPrompt));

                if (!await agentSettingsHandler.IsSharedDeviceSettingsFetchedAsync().ConfigureAwait(false))
                {
                    if (!await agentSettingsHandler.FetchAndSaveSharedDeviceSettingsAsync().ConfigureAwait(false))
                    {
                        logger.LogWarning($"Returning from {{{nameof(GetSharedDeviceSettingsAndGroupIdPrompt)}}}. Failed to fetch and save sharedDeviceSettings.", nameof(GetSharedDeviceSettingsAndGroupIdPrompt));
                        precheckResult.EventData.EventMessageToPublish = "Reassignment precheck failed to fetch and save sharedDeviceSettings.";
                        return precheckResult;
                    }
                }
                // A null result from the settings lookup becomes false through GetValueOrDefault,
                // so a missing setting means no prompt.
                context.GroupIdPrompt = (await agentSettingBusiness.TryGetBoolSettingAsync("promptGroupCodeForSharedDevice")
                    .ConfigureAwait(false)).GetValueOrDefault();
                // The OR keeps an interactive flag set by an earlier step: a prompt can turn it on
                // but never off. For example, false || true gives true, and true || false stays
                // true.
                context.IsReassignmentUserInteractive = context.IsReassignmentUserInteractive || context.GroupIdPrompt;

                precheckResult.IsSuccess = true;
                return precheckResult;
            }
            catch (Exception e)
            {
                logger.LogError(e, $"Failed to evaluate {{{nameof(GetSharedDeviceSettingsAndGroupIdPrompt)}}} check.", nameof(GetSharedDeviceSettingsAndGroupIdPrompt));
            }

            // Reached only from the catch block; the published message is the same one used for a
            // failed fetch.
            precheckResult.EventData.EventMessageToPublish = "Reassignment precheck failed to fetch and save sharedDeviceSettings.";
            return precheckResult;
        }
    }

    #endregion
}
