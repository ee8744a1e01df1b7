/*
 * Re-applies stored profiles on this machine. The parameterless entry point first checks that a
 * user is logged on and resolves that user's SID. It then walks every stored profilex for the SID,
 * and every profile group under each profilex's composite key. The overload selects groups by
 * payload type instead. Both send each group through one per-group routine. That routine skips
 * certain types, asks the factory for a handler by type, and reinstalls the group as a local
 * enforcement. Exceptions are caught at both levels: a failing group is logged and the loop moves
 * on, while a failing lookup ends the whole run.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.NortaRia.Profiles;
using EvviNo.Hub.Win32Agent.Common.Util;
using ISystemHelper = VELVEREN.Win32.Utilities.GenericHelper.ISystemHelper;
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.LocalEnforcement
{
    public class LocalEnforcementHandler
    {
        private readonly IHelper helper;

        private readonly IProfilexBusiness profilexBusiness;

        private readonly IProfileGroupBusiness profileGroupBusiness;

        private readonly IProfileHandlerFactory profileHandlerFactory;

        private readonly IAgentSettingBusiness agentSettingBusiness;

        private readonly IProfileHelper profileHelper;

        private readonly IUserMapBusiness userMapBusiness;

        private readonly ILogger<LocalEnforcementHandler> logger;

        /// <summary>
        /// Every dependency passes through Enforce.NotNull before any field is assigned.
        /// </summary>
        public LocalEnforcementHandler(IHelper helper, IProfilexBusiness profilexBusiness, IProfileGroupBusiness profileGroupBusiness, IProfileHandlerFactory profileHandlerFactory, IAgentSettingBusiness agentSettingBusiness, IProfileHelper profileHelper, IUserMapBusiness userMapBusiness, ILogger<LocalEnforcementHandler> logger)
        {
            Enforce.NotNull(helper, "helper");
            Enforce.NotNull(profilexBusiness, "profilexBusiness");
            Enforce.NotNull(profileGroupBusiness, "profileGroupBusiness");
            Enforce.NotNull(profileHandlerFactory, "profileHandlerFactory");
            Enforce.NotNull(agentSettingBusiness, "agentSettingBusiness");
            Enforce.NotNull(profileHelper, "profileHelper");
            Enforce.NotNull(userMapBusiness, "userMapBusiness");
            Enforce.NotNull(logger, "logger");
            this.helper = helper;
            this.profilexBusiness = profilexBusiness;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileHandlerFactory = profileHandlerFactory;
            this.agentSettingBusiness = agentSettingBusiness;
            this.profileHelper = profileHelper;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
        }

        public async Task RunLocalPolicyComplianceCheckAsync()
        {
            try
            {
                // A missing session is logged at error level but returns normally, before any
                // profile data is read.
                if (!helper.IsLoggedOn())
                {
                    logger.LogError("No Active User session, skipping local enforcement.", Array.Empty<object>());
                    return;
                }
                // The SID limits the profilex query to the active user's profiles.
                string activeUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(continueOnCapturedContext: false);
                foreach (ProfilexModel profilex in await profilexBusiness.SelectAllProfilexAsync(activeUserSid).ConfigureAwait(continueOnCapturedContext: false))
                {
                    foreach (ProfileGroupModel profileGroup in await profileGroupBusiness.SelectProfileGroupsAsync(profilex.CompositeKey).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        // This logs once per group, so a profilex with three groups logs its name
                        // three times.
                        logger.LogDebug("Enforcement profile: {Name}", profilex.Name);
                        await RunLocalEnforcementForProfileGroupAsync(profileGroup).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during enforcing the local policy settings.", Array.Empty<object>());
            }
        }

        /// <summary>
        /// Uses the same logged-on check, but selects groups by payload type with no user SID
        /// filter. For User-context groups, the per-group routine still checks the logged-in user.
        /// </summary>
        public async Task RunLocalPolicyComplianceCheckAsync(string payloadType)
        {
            try
            {
                if (!helper.IsLoggedOn())
                {
                    logger.LogError("No Active User session, skipping local enforcement.", Array.Empty<object>());
                    return;
                }
                foreach (ProfileGroupModel item in await profileGroupBusiness.SelectProfileGroupsByTypeAsync(payloadType).ConfigureAwait(continueOnCapturedContext: false))
                {
                    await RunLocalEnforcementForProfileGroupAsync(item).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during enforcing the local policy settings.", Array.Empty<object>());
            }
        }

        private async Task RunLocalEnforcementForProfileGroupAsync(ProfileGroupModel profileGroupModel)
        {
            try
            {
                logger.LogDebug("Running check: {ProfileExecutionContext}, {UserId}", profileGroupModel.ProfileExecutionContext, profileGroupModel.UserId);
                // ADMX groups are never enforced here. The type match ignores case.
                if (profileGroupModel.Type.Equals("com.lanvaren.winrt.admx", StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogDebug("Skipping enforcement for Admx profile");
                    return;
                }
                // The install flag is read again for each group, including groups that are not
                // encryption groups. If the setting is missing, the null-conditional gives null,
                // the "== true" test is false, and encryption groups are not skipped.
                AgentSettingModel bitlockerSetting = await agentSettingBusiness.GetSettingsAsync("IsBitlockerProfileBeingInstalled").ConfigureAwait(continueOnCapturedContext: false);
                // Encryption groups are skipped only while the flag equals "true" in any case,
                // such as "TRUE". OEM and registry-operation groups are always skipped.
                if ((profileGroupModel.Type.Equals("com.lanvaren.winrt.encryption", StringComparison.OrdinalIgnoreCase) && bitlockerSetting?.Value.Equals("true", StringComparison.OrdinalIgnoreCase) == true) || profileGroupModel.Type.Equals("com.lanvaren.winrt.oem", StringComparison.OrdinalIgnoreCase) || profileGroupModel.Type.Equals("com.lanvaren.agent.registryoperation", StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogDebug("{Type} Profile is being installed. Skipping Enforcement.", profileGroupModel.Type);
                    return;
                }
                // System-context groups always run. User-context groups run only when
                // ValidateLoggedInUserAsync returns true, and because of short-circuiting that
                // call is made only for User groups. Groups in any other context do nothing.
                if (profileGroupModel.ProfileExecutionContext == ProfileExecutionContext.System || (profileGroupModel.ProfileExecutionContext == ProfileExecutionContext.User && (await profileHelper.ValidateLoggedInUserAsync().ConfigureAwait(continueOnCapturedContext: false))))
                {
                    // The static context is set before the handler is created, so the handler sees
                    // this group's context. Because the property is static, it is shared with
                    // every other caller.
                    ProfileHelper.CurrentProfileExecutionContext = profileGroupModel.ProfileExecutionContext;
                    IProfileHandler profileHandler = profileHandlerFactory.CreateObject(new Characteristic
                    {
                        Type = profileGroupModel.Type
                    });
                    // The factory can return null for a type it does not handle; such a group is
                    // passed over without logging.
                    if (profileHandler != null)
                    {
                        // The group is reinstalled by its Id, with isLocalEnforcement set to true.
                        await profileHandler.InstallProfileAsync(profileGroupModel.Id, isLocalEnforcement: true).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            catch (Exception exception)
            {
                // Only this group is abandoned; the caller's loop continues with the next group.
                logger.LogError(exception, "Exception executing profile. Skipping:{Type}, {Id}: ", profileGroupModel.Type, profileGroupModel.Id);
            }
        }
    }
}
