/*
 * Installs a batch of profile resource actions on a device and returns a list of
 * ResourceActionResult entries. ExecuteAsync splits the actions into three groups: native-only
 * ones, ones claimed by a subtype handler, and ones whose payloads are fetched from the profile
 * installer. Fetched payloads are then filtered for compliance blocks and user-session validity.
 * Native payloads are either activated through the DM client or failed, depending on the agent
 * behaviour type; agent payloads, DDUI payloads and subtype actions follow in that order. Status
 * for all non-native results is reported once, and then BitLocker payloads needing a user context
 * are installed and reported separately at the end. GetBlockedProfilesAsync writes BLOCKED results
 * straight into the shared result list, so that list is built across several helpers.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.Profiles;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.UserInfo;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ProfileAdapters
{
    /// <summary>
    /// Turns install-profile resource actions into results. All fields are readonly injected
    /// services, so no state is kept between calls.
    /// </summary>
    public class InstallProfileExecutor : IResourceActionExecutor
    {
        private readonly IProfileInstaller profileInstaller;
        private readonly ILogger<InstallProfileExecutor> logger;
        private readonly IProfileStatusReporter profileStatusReporter;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IHelper helper;
        private readonly IUserProvider userProvider;
        private readonly IFeatureHelperInternal featureHelperInternal;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ISampleSender sampleSender;
        private readonly IInstallProfileSubTypeHandler installProfileSubTypeHandler;
        public InstallProfileExecutor(IProfileInstaller profileInstaller, ILogger<InstallProfileExecutor> logger, IProfileStatusReporter profileStatusReporter, IUserMapBusiness userMapBusiness, IHelper helper, IUserProvider userProvider, IFeatureHelperInternal featureHelperInternal, IUnifiedHandler unifiedHandler, ISampleSender sampleSender, IInstallProfileSubTypeHandler installProfileSubTypeHandler)
        {
            this.profileInstaller = profileInstaller;
            this.logger = logger;
            this.profileStatusReporter = profileStatusReporter;
            this.userMapBusiness = userMapBusiness;
            this.helper = helper;
            this.userProvider = userProvider;
            this.featureHelperInternal = featureHelperInternal;
            this.unifiedHandler = unifiedHandler;
            this.sampleSender = sampleSender;
            this.installProfileSubTypeHandler = installProfileSubTypeHandler;
        }

        /// <summary>
        /// resourceMetadata may be null. resourceActions is read directly, so it must not be null.
        /// </summary>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            // The flag is true only when the key exists and parses as a bool. For example, "True"
            // gives true, while "yes", a missing key or a null dictionary all give false.
            bool loadedOnlyDeviceContext = resourceMetadata != null
                && resourceMetadata.TryGetValue("LoadedOnlyDeviceContext", out var value)
                && bool.TryParse(value, out var result) ? result : false;

            // An empty batch is logged as an error and returns an empty list without calling any
            // service.
            if (resourceActions.Count == 0)
            {
                logger.LogError("There are no profiles to be installed. Resource Actions - {@ResourceActions}", resourceActions);
                return new List<ResourceActionResult>();
            }

            var actionResults = new List<ResourceActionResult>();

            // The ContainsKey guard avoids a missing-key exception. For example, actions A (native
            // target), B and C give A here, and B and C become fetch candidates.
            var profilesWithOnlyNativePayloads = resourceActions.Where(x => x.Properties.ContainsKey("target") && x.Properties["target"] == "com.lanvaren.winrtdm");
            // Any action the subtype handler then claims is removed again, so with B claimed only
            // C is fetched. Claimed actions are handled by the subtype handler near the end.
            var profilesToFetchPayloads = resourceActions
                .Where(x => profilesWithOnlyNativePayloads
                    .All(y => y.ResourceUuid != x.ResourceUuid)).ToList();

            // Handle install profile subtype(s)
            var subTypeResourceActions = installProfileSubTypeHandler
                .ResolveClaimedActions(profilesToFetchPayloads).ToList();

            // remove sub types
            profilesToFetchPayloads = profilesToFetchPayloads
                .Where(x => subTypeResourceActions.All(y => y.ResourceUuid != x.ResourceUuid)).ToList();


            // This is read once up front and decides below whether native payloads are activated
            // or failed.
            var agentBehaviour = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);

            // Allow-list profile payloads that are allowed to be installed
            var allowedProfilePayloads = new List<ProfilePayload>();

            // When every action is native-only or claimed by a subtype, no fetch happens.
            // allowedProfilePayloads then stays empty, so the agent, DDUI and BitLocker steps do
            // nothing.
            if (profilesToFetchPayloads.Count > 0)
            {
                var profilePayloads = new List<ProfilePayload>();
                // A fetch failure comes back as a false flag with a null list rather than as an
                // exception.
                var (isSuccessful, payloads) = await GetProfilePayloadAsync(profilesToFetchPayloads).ConfigureAwait(false);
                profilePayloads = payloads;
                // GetBlockedProfilesAsync adds the BLOCKED results itself. Except can remove the
                // blocked entries because they are the same instances taken from profilePayloads.
                if (isSuccessful)
                {
                    // Deny-list profile payloads that are blocked by compliance
                    // Add it into actionResult with blocked message
                    var blockedProfiles = (await GetBlockedProfilesAsync(profilePayloads, resourceActions, actionResults, userUuid).ConfigureAwait(false)).ToList();
                    // Profile is allowed if it is not blocked
                    allowedProfilePayloads = profilePayloads.Except(blockedProfiles).ToList();
                }
                else
                {
                    // On fetch failure every fetched action fails with the agent target. Since
                    // allowedProfilePayloads stays empty, nothing from this set is installed
                    // later.
                    foreach (var resourceAction in profilesToFetchPayloads)
                    {
                        actionResults.Add(new ResourceActionResult()
                        {
                            ResourceAction = resourceAction,
                            IsSuccessful = false,
                            Target = "com.lanvaren.windowsprotectionagent",
                            ActionStatus = ResourceActionStatus.FAILED
                        });
                    }
                    logger.LogWarning("Fetching profile payload failed.");
                }
            }

            // These profiles also carry a native payload. They remain in allowedProfilePayloads
            // unless the agent runs as a native client.
            var profilesWithNativePayloads = allowedProfilePayloads.Where(x => x.NativeClientPayloadExists).ToList();

            // The SID is looked up once and passed to every per-profile agent install.
            var currentUserSid = await userMapBusiness.GetUserSidAsync(userUuid).ConfigureAwait(false);

            // Union removes duplicates. For example, native-only action A plus fetched profile C
            // with a native payload give [A, C].
            var profilesWithNativePayloadOnNative = profilesWithOnlyNativePayloads.Select(x => x.ResourceUuid)
                    .Union(profilesWithNativePayloads.Select(x => x.Uuid)).ToList();

            // As a native client, these profiles are taken out of agent installation, and each
            // UUID in the combined list gets a FAILED result instead of being activated.
            if (agentBehaviour == AgentBehaviourType.NativeClient)
            {
                allowedProfilePayloads = allowedProfilePayloads.Except(profilesWithNativePayloads).ToList();

                actionResults.AddRange(FailProfilesWithNativePayloadWithoutOMAMDM(profilesWithNativePayloadOnNative, resourceActions));
            }
            else
            {
                // A profile with both native and agent payloads keeps its agent payload in
                // allowedProfilePayloads here. It can therefore receive one result per target.
                actionResults.AddRange(await ActivateNativeProfilesAsync(profilesWithNativePayloadOnNative, resourceActions).ConfigureAwait(false));
            }

            // Install all the agent payloads at the end.
            // Installing agent payloads before Native payloads will result in validate code 47255 at few profiles.
            var agentAssemble = allowedProfilePayloads.Where(x => x.PayloadList != null && x.PayloadList.Count > 0 && !x.IsDDUIProfile && !x.HasBitlockerPayloadAndNeedsUserContext());
            
            // This step excludes DDUI profiles and BitLocker payloads needing a user context,
            // which have their own steps below. Profiles with a null or empty PayloadList get no
            // agent result.
            actionResults.AddRange(await HandleAgentPayloadAsync(resourceActions, agentAssemble, currentUserSid, loadedOnlyDeviceContext).ConfigureAwait(false));

            var dduiProfilePayloads = allowedProfilePayloads.Where(x => x.IsDDUIProfile);
            // DDUI profiles are installed only after the plain agent payloads.
            actionResults.AddRange(await HandleDduiProfilesAsync(resourceActions, dduiProfilePayloads, currentUserSid, loadedOnlyDeviceContext).ConfigureAwait(false));

            // Handle install profile subtype
            var subTypeResults = await installProfileSubTypeHandler.HandleAsync(subTypeResourceActions, deviceUuid, userUuid).ConfigureAwait(false);
            // A subtype result is kept only when it matches an action in this batch. Null results,
            // or results without a ResourceAction, are dropped without logging.
            foreach (var subResult in subTypeResults)
            {
                if (subResult?.ResourceAction != null
                    && resourceActions.Any(a => a.ResourceUuid == subResult.ResourceAction.ResourceUuid))
                {
                    actionResults.Add(subResult);
                }
                else if (subResult?.ResourceAction != null)
                {
                    logger.LogError(
                        "SubType handler returned result for unknown profile UUID {ProfileUuid}. Result will be ignored.",
                        subResult.ResourceAction.ResourceUuid);
                }
            }

            // Status is reported for everything gathered so far, including blocked and
            // fetch-failed results, before the BitLocker step. A reporting error is logged inside
            // and does not stop execution.
            await UpdateProfileStatusAsync(actionResults).ConfigureAwait(false);

            var bitlockerAssemble = allowedProfilePayloads.Where(payload => payload.HasBitlockerPayloadAndNeedsUserContext());

            // BitLocker payloads needing a user context go last. They get their own status call
            // and are appended afterwards, so the returned list ends with them.
            var bitlockerResults = await HandleAgentPayloadAsync(resourceActions, bitlockerAssemble, currentUserSid, loadedOnlyDeviceContext).ConfigureAwait(false);
            await UpdateProfileStatusAsync(bitlockerResults).ConfigureAwait(false);

            actionResults.AddRange(bitlockerResults);

            return actionResults;
        }

        /// <summary>
        /// Activates all given UUIDs in a single installer call and gives every one of them the
        /// same outcome.
        /// </summary>
        private async Task<List<ResourceActionResult>> ActivateNativeProfilesAsync(List<Guid> profilesToBeActivated,
            IReadOnlyCollection<ResourceAction> resourceActions)
        {
            var actionResults = new List<ResourceActionResult>();

            // Empty input returns no results and skips both the feature lookup and the installer.
            if (profilesToBeActivated.Count <= 0)
            {
                logger.LogInformation("No profiles to be activated");
                return actionResults;
            }

            // This is a registry feature key under the DSM path, defaulting to false. While it is
            // off, these profiles get no result at all from this method.
            if (!featureHelperInternal.GetFeatureKeyValue<bool>("SOFTWARE\\LANVAREN\\DSM",
                "RehydrateNativeProfileStatus", false))
            {
                logger.LogInformation("Activation of native profiles is disabled via registry setting. Skipping activation for profiles.");
                return actionResults;
            }

            logger.LogDebug("Activating Native profiles");
            var profileResult = await profileInstaller.ActivateProfile(profilesToBeActivated);

            // Only a Pending status maps to IN_PROGRESS and counts as successful. Every other
            // status maps to FAILED.
            var actionStatusResult = profileResult.Status == ProfileValidationStatusCode.Pending
                ? ResourceActionStatus.IN_PROGRESS
                : ResourceActionStatus.FAILED;

            var isSuccessful = profileResult.Status == ProfileValidationStatusCode.Pending;
            logger.LogInformation(
                "Total number of native profiles activated {Count}. Details - {ProfilesToBeActivated}, actionStatusResult - {ActionStatusResult}",
                profilesToBeActivated.Count, profilesToBeActivated, actionStatusResult);

            // First throws InvalidOperationException if a UUID has no matching action in
            // resourceActions.
            foreach (var profileUuid in profilesToBeActivated)
            {
                actionResults.Add(new ResourceActionResult()
                {
                    ResourceAction = resourceActions.First(x => x.ResourceUuid == profileUuid),
                    IsSuccessful = isSuccessful,
                    Target = "com.lanvaren.winrtdm",
                    ActionStatus = actionStatusResult
                });
            }

            // Trigger DM client sync session to apply the HWW profile changes.
            if (isSuccessful)
            {
                logger.LogInformation("Triggering force check-in of DM client as native profiles were successfully activated.");
                await unifiedHandler.ForceDmCheckInAsync().ConfigureAwait(false);
            }

            return actionResults;
        }

        /// <summary>
        /// Installs payloads one at a time in enumeration order. Each result is mapped back to its
        /// action by the UUID the installer returns, and First throws if that UUID is not in
        /// resourceActions.
        /// </summary>
        private async Task<IList<ResourceActionResult>> HandleAgentPayloadAsync(IReadOnlyCollection<ResourceAction> resourceActions,
            IEnumerable<ProfilePayload> profilesWithAgentPayloads, string currentUserSid, bool loadedOnlyDeviceContext)
        {
            var actionResults = new List<ResourceActionResult>();

            foreach (var profile in profilesWithAgentPayloads)
            {
                logger.LogDebug("Agent Non DDUI profile payload: {ProfileUuid}, deviceContext: {LoadedOnlyDeviceContext}", profile.Uuid, loadedOnlyDeviceContext);
                // Sets the flag on the shared payload instance so the installer sees the
                // device-context setting.
                profile.LoadedOnlyDeviceContext = loadedOnlyDeviceContext;
                var profileResult = await profileInstaller.InstallAgentPayloadAsync(profile, currentUserSid).ConfigureAwait(false);
                // Only Success counts; every other validation status becomes FAILED.
                var isSuccessful = profileResult.Status == ProfileValidationStatusCode.Success;

                actionResults.Add(new ResourceActionResult()
                {
                    ResourceAction = resourceActions.First(x => x.ResourceUuid == profileResult.ProfileUuid),
                    IsSuccessful = isSuccessful,
                    Target = "com.lanvaren.windowsprotectionagent",
                    ActionStatus = profileResult.Status == ProfileValidationStatusCode.Success ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED
                });
            }

            return actionResults;
        }

        private async Task<IList<ResourceActionResult>> HandleDduiProfilesAsync(IReadOnlyCollection<ResourceAction> resourceActions,
            IEnumerable<ProfilePayload> dduiProfilePayloads, string currentUserSid, bool loadedOnlyDeviceContext)
        {
            // With this flag on, all DDUI payloads go to the installer in one batch call without
            // the user SID. With it off, they take the same per-profile path as plain agent
            // payloads.
            bool isBaselineProfilesCoexistenceFeatureFlagOn = featureHelperInternal
                    .GetFeatureKeyValue<bool>("BaselineProfileCoexistenceFeatureFlag", false);
            if (isBaselineProfilesCoexistenceFeatureFlagOn)
            {
                var actionResults = new List<ResourceActionResult>();

                // dduiProfilePayloads is a deferred filter over a list. The flag set here
                // therefore stays on the same instances that the batch call enumerates again.
                dduiProfilePayloads.ForEach(profile => profile.LoadedOnlyDeviceContext = loadedOnlyDeviceContext);

                var profilesResults = await profileInstaller.InstallAgentPayloadsAsync(dduiProfilePayloads).ConfigureAwait(false);

                // One result is produced per entry the batch call returns, each matched to its
                // action by ProfileUuid.
                foreach (var payloadResult in profilesResults)
                {
                    var isSuccessful = payloadResult.Status == ProfileValidationStatusCode.Success;

                    actionResults.Add(new ResourceActionResult()
                    {
                        ResourceAction = resourceActions.First(x => x.ResourceUuid == payloadResult.ProfileUuid),
                        IsSuccessful = isSuccessful,
                        Target = "com.lanvaren.windowsprotectionagent",
                        ActionStatus = isSuccessful ? ResourceActionStatus.SUCCESS : ResourceActionStatus.FAILED
                    });
                }

                return actionResults;
            }

            return await HandleAgentPayloadAsync(resourceActions, dduiProfilePayloads, currentUserSid, loadedOnlyDeviceContext).ConfigureAwait(false);
        }

        private async Task<(bool, List<ProfilePayload>)> GetProfilePayloadAsync(List<ResourceAction> profilesToFetchPayloads)
        {
            try
            {
                // Only payloads for the agent target are requested, for the UUIDs of the remaining
                // actions.
                var profilePayloads = await profileInstaller.GetProfilePayload(profilesToFetchPayloads.Select(x => x.ResourceUuid).ToList(), "com.lanvaren.windowsprotectionagent").ConfigureAwait(false);
                return (true, profilePayloads);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into (false, null), and the caller then fails
                // every fetched action.
                logger.LogError(ex, "Error while executing the actions for the resources. Details: {Message}", ex.Message);
                return (false, null);
            }
        }

        /// <summary>
        /// Returns the compliance-blocked profiles and, when the user cannot be served, also every
        /// non-blocked USER-context profile. It appends a BLOCKED result for each to the caller's
        /// actionResults, with no Target set.
        /// </summary>
        private async Task<IEnumerable<ProfilePayload>> GetBlockedProfilesAsync(List<ProfilePayload> profilePayloads, IReadOnlyCollection<ResourceAction> resourceActions, List<ResourceActionResult> actionResults, Guid userUuid)
        {
            // Profile is blocked by compliance if ProfilePayload.IsBlocked = true 
            var blockedProfiles = profilePayloads.Where(x => x.IsBlocked).ToList();
            // This is logged even when no profile is blocked, in which case the list is empty.
            logger.LogError("Profiles with Uuids {@ProfileUuidList} will not be installed since they are blocked by compliance rule.", blockedProfiles.Select(x => x.Uuid).ToList());
            blockedProfiles.ForEach(x => actionResults.Add(new ResourceActionResult()
            {
                ResourceAction = resourceActions.First(a => a.ResourceUuid == x.Uuid),
                IsSuccessful = false,
                ActionStatus = ResourceActionStatus.BLOCKED,
                ErrorMessage = "Profile Installation is blocked by compliance rule.",
            }));

            // The user check passes only if the session is valid and the user is entitled.
            // Entitlement is not queried when the session is invalid.
            var valid = await helper.IsValidUserSessionAsync().ConfigureAwait(false);
            if (valid)
            {
                valid = (await userProvider.IsCurrentUserEntitledAsync(userUuid).ConfigureAwait(false)).IsSuccess;
            }

            if (!valid)
            {
                // Example: P1 (blocked), P2 (Context "user") and P3 (another context) with no
                // valid session give [P1, P2]. The IsBlocked check keeps P1 from being counted
                // twice.
                var userProfiles = profilePayloads.Where(x => !x.IsBlocked && string.Equals(x.Context, "USER", StringComparison.OrdinalIgnoreCase));
                logger.LogError("Profiles with Uuids {ProfileUuidList} will not be installed since user session is unavailable or invalid for user {UserUuid}", userProfiles.Select(x => x.Uuid).ToList(), userUuid);
                userProfiles.ForEach(x => actionResults.Add(new ResourceActionResult()
                {
                    ResourceAction = resourceActions.First(a => a.ResourceUuid == x.Uuid),
                    IsSuccessful = false,
                    ActionStatus = ResourceActionStatus.BLOCKED,
                    ErrorMessage = "User session is unavailable or invalid.",
                }));
                // userProfiles is deferred, but it reads only the unchanged profilePayloads, so
                // adding it here yields the same profiles that were logged.
                blockedProfiles.AddRange(userProfiles);
            }
            return blockedProfiles;
        }

        /// <summary>
        /// Reports install status for every result not aimed at the native DM target, which
        /// includes BLOCKED results whose Target is null. All exceptions are logged and swallowed,
        /// so reporting never fails the install.
        /// </summary>
        private async Task UpdateProfileStatusAsync(IList<ResourceActionResult> actionResults)
        {
            List<ResourceActionResult> profileStatusToUpdate = null;
            try
            {
                profileStatusToUpdate = actionResults.Where(x => x.Target != "com.lanvaren.winrtdm").ToList();
                if (profileStatusToUpdate.Count > 0)
                {
                    await profileStatusReporter.SendProfileStatusAsync(profileStatusToUpdate.Select(x =>
                    {
                        // IsSuccessful maps to Success and anything else to Failure, so blocked
                        // and failed results are both reported as Failure.
                        return new ProfileStatusModel()
                        {
                            ProfileUuid = x.ResourceAction.ResourceUuid,
                            Status = x.IsSuccessful ? ProfileInstallationStatus.Success.ToString() : ProfileInstallationStatus.Failure.ToString(),
                            Version = x.ResourceAction.Properties.ContainsKey("version") ? x.ResourceAction.Properties["version"] : "1", // when version is not passed with the payload we can assume it to be the first version
                        };
                    }).ToList()).ConfigureAwait(false);
                    logger.LogInformation("Profile status update sent to status reporter. Details - {@profileStatusToUpdate}", profileStatusToUpdate);

                    // After the report is sent, the first successful result whose payload_types
                    // marks a credentials payload triggers one CertificateList sample. The loop
                    // then stops, so at most one sample is sent per call.
                    foreach (var resourceActionProperties in profileStatusToUpdate
                        .Where(profile => profile.IsSuccessful)
                        .Select(result => result.ResourceAction.Properties))
                    {

                        string payloadTypesValue = resourceActionProperties.GetPropertyValueOrDefault("payload_types", string.Empty);
                        if (resourceActionProperties.HasWinRTCredentialsPayload(payloadTypesValue))
                        {
                            logger.LogDebug("Sending CertificateListSample since at least one profile installed has certificate payload {PayloadTypes}", payloadTypesValue);
                            await sampleSender.SendSampleAsync(SampleType.CertificateList).ConfigureAwait(false);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // profileStatusToUpdate may still be null here if the exception came from the
                // filtering step.
                logger.LogError(ex, "Error while updating profile installation status - {@ActionResults}", profileStatusToUpdate);
            }
        }

        /// <summary>
        /// Fails every given UUID with the same serialized error description. This path runs when
        /// the agent behaves as a native client.
        /// </summary>
        private IEnumerable<ResourceActionResult> FailProfilesWithNativePayloadWithoutOMAMDM(List<Guid> profilesToBeActivated,
            IReadOnlyCollection<ResourceAction> resourceActions)
        {
            var actionResults = new List<ResourceActionResult>();

            // The description is serialized to JSON once and shared as the ErrorMessage of all
            // results.
            var pdr = JsonConvert.SerializeObject(new ProfileResultDescription
            {
                ProfileErrorCode = ProfileErrorCode.MDMClientUuidMissing,
                Errors = "Profile failed because the profile contains payloads targeted to the native client but the native MDM client is not enrolled"
            });

            foreach (var profileUuid in profilesToBeActivated)
            {
                // First throws if a UUID has no matching action in resourceActions.
                actionResults.Add(new ResourceActionResult
                {
                    ResourceAction = resourceActions.First(a => a.ResourceUuid == profileUuid),
                    IsSuccessful = false,
                    ActionStatus = ResourceActionStatus.FAILED,
                    ErrorMessage = pdr
                });
            }
            return actionResults;
        }
    }
}
