/*
 * Pre-reassignment check that decides which user attribute identifies the domain user and which
 * attribute to fall back to. The primary attribute comes from the stored DomainUserUniqueAttribute
 * setting, parsed without regard to case, with ObjectGuid as the default. The fallback depends on
 * that choice and on the IsVidmConfigured setting. Both values land in the context. An exception
 * leaves the result failed with an event message.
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
    #region Class: PopulateFallbackAttribute

    using Core.Business;
    using VELVEREN.Win32.Agent.Entity;
    using System.Security.Principal;

    internal class PopulateFallbackAttribute : IPreReassignmentCheck
    {
        private readonly ILogger<PopulateFallbackAttribute> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;

        public PopulateFallbackAttribute(
            ILogger<PopulateFallbackAttribute> logger,
            IAgentSettingBusiness agentSettingBusiness)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            this.logger = logger;
            this.agentSettingBusiness = agentSettingBusiness;
        }

        public async Task<ReassignmentResult> RunAsync(ReassignmentContext context, CancellationToken token)
        {
            ReassignmentResult reassignmentPrecheckResult = new ReassignmentResult();
            try
            {
                token.ThrowIfCancellationRequested();

                var attributeValue = await agentSettingBusiness.GetSettingsAsync(nameof(AgentSettingsKeys.DomainUserUniqueAttribute))
                    .ConfigureAwait(false);
                logger.LogInformation("DomainUserUniqueAttribute from DB : {attribute}", attributeValue?.Value);

                // A missing, blank or unparsable value falls through to the default below. For
                // example, a stored "objectguid" parses to ObjectGuid because the match ignores
                // case.
                if (attributeValue != null && !string.IsNullOrWhiteSpace(attributeValue.Value) && Enum.TryParse(attributeValue.Value, true, out UserAttribute attribute))
                {
                    context.Attribute = attribute;
                }
                else
                {
                    // DefaultValue
                    context.Attribute = UserAttribute.ObjectGuid;
                }

                // A missing setting counts as false, which picks Credentials as the fallback
                // below.
                var vidmConfigured = (await agentSettingBusiness.TryGetBoolSettingAsync(nameof(AgentSettingsKeys.IsVidmConfigured))
                    .ConfigureAwait(false)).GetValueOrDefault();

                // A primary attribute of AccessAuth or Credentials gets no fallback. Any other
                // primary gets one: for example, ObjectGuid with IsVidmConfigured true gives
                // AccessAuth, and with it false or missing gives Credentials.
                switch (context.Attribute)
                {
                    case UserAttribute.AccessAuth:
                    case UserAttribute.Credentials:
                        context.FallbackAttribute = UserAttribute.None;
                        break;

                    default:
                        context.FallbackAttribute = vidmConfigured ? UserAttribute.AccessAuth : UserAttribute.Credentials;
                        break;
                }

                logger.LogInformation("Setting User Attribute Fallback as {fallback} (vidm configured {vidmConfigured})", context.FallbackAttribute, vidmConfigured);

                reassignmentPrecheckResult.IsSuccess = true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Set User Attribute Fallback");
                reassignmentPrecheckResult.EventData = new ReassignmentPublishEventData() { EventMessageToPublish = "Reassignment precheck failed to set user attribute fallback." };
            }
            return reassignmentPrecheckResult;
        }
    }

    #endregion
}
