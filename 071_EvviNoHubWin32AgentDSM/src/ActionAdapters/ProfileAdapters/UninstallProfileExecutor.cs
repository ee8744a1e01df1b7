/*
 * Uninstalls profiles for one user and reports a result per profile and delivery target. The
 * user's SID is looked up from the user UUID, and the status provider classifies each profile as
 * Agent, Both, NativeClient or None. Agent-side removals run one at a time, and every native-side
 * profile is queued in a single batch call, followed by a forced DM check-in when queuing
 * succeeds. Status and a certificate sample are then reported for Agent and None results only, and
 * the native-side and Both results are appended to the returned list afterwards.
 */
namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ProfileAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Profiles;
    using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
    using VELVEREN.Win32.NortaRia.CommandHandlers;
    using VELVEREN.Win32.NortaRia.Profiles;
    using VELVEREN.Win32.Unified.Handlers;
    using Core.Business;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;
    using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

    public class UninstallProfileExecutor : IResourceActionExecutor
    {
        /// <summary>
        /// Property key read for the target of None results; when the property is absent, the agent
        /// target is used.
        /// </summary>
        private const string TargetPropertyKey = "target";
        private readonly IProfileUninstaller profileUninstaller;
        private readonly ILogger logger;
        private readonly IProfileStatusReporter profileStatusReporter;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IProfileStatusProvider profileStatusProvider;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ISampleSender sampleSender;

        public UninstallProfileExecutor(
            IProfileStatusProvider profileStatusProvider,
            IProfileUninstaller profileUninstaller,
            IProfileStatusReporter profileStatusReporter,
            IUserMapBusiness userMapBusiness,
            IUnifiedHandler unifiedHandler,
            ILogger<UninstallProfileExecutor> logger,
            ISampleSender sampleSender)
        {
            this.profileStatusProvider = profileStatusProvider;
            this.profileUninstaller = profileUninstaller;
            this.logger = logger;
            this.profileStatusReporter = profileStatusReporter;
            this.userMapBusiness = userMapBusiness;
            this.unifiedHandler = unifiedHandler;
            this.sampleSender = sampleSender;
        }

        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            // An empty batch is logged as an error and returns an empty list before any user or
            // status lookup.
            if (resourceActions.Count == 0)
            {
                this.logger.LogError("There are no profiles to be uninstalled. Resource Actions - {@ResourceActions}", resourceActions);
                return new List<ResourceActionResult>();
            }

            var actionResults = new List<ResourceActionResult>();
            // Holds the results of the Both and native-side paths. They are kept apart so
            // UpdateProfileStatus does not report them, and are appended only at the end.
            var hybridProfileActionResults = new List<ResourceActionResult>();
            var currentUserSid = await this.userMapBusiness.GetUserSidAsync(userUuid).ConfigureAwait(false);

            // Yields (target type, profile UUID) pairs. Each result is matched back to its action
            // by UUID through First.
            var ProfileTargetTypes = await this.profileStatusProvider.GetTargetTypeBasedOnProfileStatusAsync(resourceActions.Select(x => x.ResourceUuid), currentUserSid).ConfigureAwait(false);

            // Collects the profiles whose native payloads are removed in one queued call after the
            // loop.
            var profilesWithNativePayloads = new List<Guid>();
            foreach (var (ProfileTargetType, profileUuid) in ProfileTargetTypes)
            {
                switch (ProfileTargetType)
                {
                    case ProfileTargetType.Agent:
                        var agentUninstallCommandStatus = await this.profileUninstaller.UninstallAgentProfileAsync(profileUuid, currentUserSid);
                        actionResults.Add(new ResourceActionResult
                        {
                            ResourceAction = resourceActions.First(x => x.ResourceUuid == profileUuid),
                            IsSuccessful = agentUninstallCommandStatus,
                            ActionStatus = agentUninstallCommandStatus ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                            Target = "com.lanvaren.windowsprotectionagent",
                        });
                        break;
                    // A Both profile is removed by the agent first, and is queued for native
                    // removal only if that succeeds, so it can get two results, one per target.
                    // When the agent removal fails, the native side is left untouched.
                    case ProfileTargetType.Both:
                        var hybridProfileAgentUninstallCommandStatus = await this.profileUninstaller.UninstallAgentProfileAsync(profileUuid, currentUserSid);
                        hybridProfileActionResults.Add(new ResourceActionResult
                        {
                            ResourceAction = resourceActions.First(x => x.ResourceUuid == profileUuid),
                            IsSuccessful = hybridProfileAgentUninstallCommandStatus,
                            ActionStatus = hybridProfileAgentUninstallCommandStatus ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                            Target = "com.lanvaren.windowsprotectionagent",
                        });

                        if (hybridProfileAgentUninstallCommandStatus)
                        {
                            profilesWithNativePayloads.Add(profileUuid);
                        }

                        break;

                    case ProfileTargetType.NativeClient:
                        profilesWithNativePayloads.Add(profileUuid);
                        break;
                    // None profiles need no uninstall call and are reported as successful, with
                    // the target taken from the action's properties.
                    case ProfileTargetType.None:
                        var resourceAction = resourceActions.First(x => x.ResourceUuid == profileUuid);
                        actionResults.Add(new ResourceActionResult
                        {
                            ResourceAction = resourceAction,
                            IsSuccessful = true,
                            ActionStatus = ResourceActionStatus.SUCCESS,
                            Target = resourceAction.Properties.GetPropertyValueOrDefault(TargetPropertyKey, "com.lanvaren.windowsprotectionagent"),
                        });
                        break;
                }
            }

            if (profilesWithNativePayloads.Count > 0)
            {
                // One call covers every queued profile, so all of them share the same success
                // flag. Example: Agent profile A, Both profile B whose agent removal succeeds, and
                // NativeClient profile C give a returned list of A (agent), B (agent), then B and
                // C (native target).
                var isProfileRemovalSuccessful = await this.profileUninstaller.QueueUninstallProfileAsync(profilesWithNativePayloads);
                profilesWithNativePayloads.ForEach(x =>
                {
                    hybridProfileActionResults.Add(new ResourceActionResult()
                    {
                        ResourceAction = resourceActions.First(y => y.ResourceUuid == x),
                        IsSuccessful = isProfileRemovalSuccessful,
                        ActionStatus = isProfileRemovalSuccessful ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED,
                        Target = "com.lanvaren.winrtdm",
                    });
                });

                // Trigger force checkin for on demand profile sync in DM
                if (isProfileRemovalSuccessful)
                {
                    this.logger.LogInformation("Triggering force DM check in after queuing native client profile uninstallation.");
                    await this.unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
                }
            }

            // Status is reported before the merge. The method swallows its own errors, so the
            // results are still returned if reporting fails.
            await this.UpdateProfileStatus(actionResults);
            actionResults.AddRange(hybridProfileActionResults);
            return actionResults;
        }

        /// <summary>
        /// Sends an Uninstalled status for every successful result, taking the version from the
        /// version property or "1" when it is absent. It then sends at most one
        /// CertificateListSample, for the first successful result whose payload_types show a WinRT
        /// credentials payload. Any exception is logged and not rethrown.
        /// </summary>
        private async Task UpdateProfileStatus(List<ResourceActionResult> actionResults)
        {
            try
            {
                if (actionResults.Count > 0)
                {
                    // When results exist but none succeeded, an empty status list is still sent.
                    await this.profileStatusReporter.SendProfileStatusAsync(actionResults.Where(x => x.IsSuccessful).
                        Select(x => new ProfileStatusModel()
                        {
                            ProfileUuid = x.ResourceAction.ResourceUuid,
                            Status = ProfileInstallationStatus.Uninstalled.ToString(),
                            Version = x.ResourceAction.Properties.ContainsKey("version") ? x.ResourceAction.Properties["version"] : "1",
                        }).ToList());

                    this.logger.LogDebug("Profile status update sent to status reporter. Details - {@ActionResults}", actionResults);

                    foreach (var result in actionResults.Where(profile => profile.IsSuccessful).Select(result => result.ResourceAction.Properties))
                    {
                        var payloadTypes = result.GetPropertyValueOrDefault("payload_types", string.Empty);
                        if (result.HasWinRTCredentialsPayload(payloadTypes))
                        {
                            this.logger.LogDebug("Sending CertificateListSample since at least one profile installed has certificate payload {PayloadTypes}", payloadTypes);
                            await this.sampleSender.SendSampleAsync(SampleType.CertificateListSample).ConfigureAwait(false);
                            // One sample covers all profiles, so the loop stops after the first
                            // match.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while updating profile installation status - {@ActionResults}", actionResults);
            }
        }
    }
}
