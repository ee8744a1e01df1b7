/*
 * Installs a provisioning profile that arrives either as a queued command or as an out-of-band
 * profile payload, and a single-slot semaphore lets only one install run at a time. The payload is
 * parsed into a provisioning document, and each of its characteristics is passed to a handler from
 * the factory. If a handler reports failure, the earlier characteristics are uninstalled and the
 * failing result is returned. Before installing, any stored profile with the same Uuid for the
 * active user is torn down. On success the profile, its groups and their settings are saved, then
 * an encryption subscription or a BIOS sample follows.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core.Business;
using Core.Model;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.NortaRia.Profiles;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Serves both the command-handler entry point and the profile-payload entry point; both funnel
    /// into ProcessCommandPayloadAsync, so every install follows the same parse, validate, install,
    /// persist sequence.
    /// </summary>
    public class InstallProfileHandler : IInstallProfileHandler, ICommandHandler
    {
        private readonly IProfileHandlerFactory profileHandlerFactory;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly IIpcHelper ipcHelper;
        private readonly ISampleSender sampleSender;
        private readonly IParserHelper parserHelper;
        private readonly IHelper helper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<InstallProfileHandler> logger;
        /// <summary>
        /// Initial and maximum count of one, so it acts as an async mutex; it keeps two payloads
        /// from interleaving their writes to the static ProfileHelper fields and to the shared
        /// agent settings.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        public InstallProfileHandler(IProfileHandlerFactory profileHandlerFactory,
                                     IAgentSettingBusiness agentSettingBusiness,
                                     IProfilexBusiness profilexBusiness,
                                     IProfileGroupBusiness profileGroupBusiness,
                                     IProfileGroupSettingBusiness profileGroupSettingBusiness,
                                     IIpcHelper ipcHelper,
                                     ISampleSender sampleSender,
                                     IHelper helper,
                                     IParserHelper parserHelper,
                                     IUserMapBusiness userMapBusiness,
                                     IProfileHelper profileHelper,
                                     ILogger<InstallProfileHandler> logger)
        {
            this.profileHandlerFactory = profileHandlerFactory;
            this.agentSettingBusiness = agentSettingBusiness;
            this.profilexBusiness = profilexBusiness;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.ipcHelper = ipcHelper;
            this.sampleSender = sampleSender;
            this.helper = helper;
            this.parserHelper = parserHelper;
            this.userMapBusiness = userMapBusiness;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Queued commands carry raw payload text and do not set a target, so profileTarget falls
        /// back to its default of 1.
        /// </summary>
        public Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            return ProcessCommandPayloadAsync(commandDetails.CommandPayload, commandDetails.CommandType);
        }

        /// <summary>
        /// The out-of-band payload is first turned into provisioning XML, and its ProfileTarget is
        /// carried through so the saved profile record keeps it.
        /// </summary>
        public Task<ExecutionResult> ProcessProfilePayloadAsync(ProfilePayloadEntity profilePayload)
        {
            var profileXml = parserHelper.GetProvisioningXml(profilePayload);
            return ProcessCommandPayloadAsync(profileXml, DeviceQueueCommandType.CommandOutOfBond, profilePayload.ProfileTarget);
        }

        /// <summary>
        /// Returns Failed when user validation fails, BlockCommands when the encryption check
        /// blocks, the handler's own result when a characteristic fails, Completed on success, and
        /// a freshly constructed ExecutionResult when any exception escapes.
        /// </summary>
        private async Task<ExecutionResult> ProcessCommandPayloadAsync(string commandPayload, DeviceQueueCommandType deviceQueueCommandType, int profileTarget = 1)
        {
            // Acquired before the try block, so the Release in the finally block only ever runs
            // after a successful wait.
            await this.semaphoreSlim.WaitAsync().ConfigureAwait(false);
            try
            {
                var provisioningDoc = parserHelper.GetProvisioningDoc(commandPayload);
                if (provisioningDoc == null)
                {
                    // The throw is caught by the outer catch below, which logs it and returns a
                    // plain ExecutionResult instead of letting the exception reach the caller.
                    throw new ParseException($"Not able to parse the Command for command {deviceQueueCommandType.ToString()} !!!");
                }
                // A profile meant for the user context needs a validated logged-in user; without
                // one, nothing is removed or installed.
                if (provisioningDoc.ProfileExecutionContext == ProfileExecutionContext.User && !await profileHelper.ValidateLoggedInUserAsync().ConfigureAwait(false))
                {
                    this.logger.LogError("Profile Installation validation failed.");
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }
                var characteristics = provisioningDoc.Characteristics;
                // These are static assignments, so the values persist after this call returns and
                // are shared beyond this instance.
                ProfileHelper.ProfileUuid = provisioningDoc.Uuid;
                ProfileHelper.CurrentProfileExecutionContext = provisioningDoc.ProfileExecutionContext;

                // Checked before CheckAndDeleteProfileAsync, so a blocked payload leaves any
                // earlier installation of the same profile in place.
                if (await this.ValidateAndBlockPayloadAsync(characteristics).ConfigureAwait(false))
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.BlockCommands };
                }

                // Failures inside this call are logged there and swallowed, so the new install
                // still goes ahead.
                await CheckAndDeleteProfileAsync(provisioningDoc).ConfigureAwait(false);

                var index = 0;
                var result = new ExecutionResult();
                var isProfileInstallationSuccess = true;
                // On success index ends equal to Length; on failure it stays at the failing
                // characteristic, which bounds the rollback below.
                while (index < characteristics.Length)
                {
                    var profileHandler = profileHandlerFactory.CreateObject(characteristics[index]);
                    // The in-progress flag and the profile id are written before the handler null
                    // check and before the install runs.
                    if (characteristics[index].Type.Equals("com.lanvaren.winrt.encryption"))
                    {
                        await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
                        {
                            Key = "IsBitlockerProfileBeingInstalled",
                            Value = "true"
                        }).ConfigureAwait(false);
                        await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
                        {
                            Key = "BitlockerProfileUniqueId",
                            Value = provisioningDoc.Uuid
                        }).ConfigureAwait(false);
                    }
                    if (profileHandler != null)
                    {
                        try
                        {
                            // Result is overwritten by each installed characteristic, so after a
                            // clean loop it holds the last handler's result.
                            result = await profileHandler.InstallProfileAsync(characteristics[index], false).ConfigureAwait(false);
                        }
                        finally
                        {
                            // Runs even if InstallProfileAsync throws, so the in-progress flag is
                            // cleared before the exception reaches the outer catch.
                            if (characteristics[index].Type.Equals("com.lanvaren.winrt.encryption"))
                            {
                                await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
                                {
                                    Key = "IsBitlockerProfileBeingInstalled",
                                    Value = "false"
                                }).ConfigureAwait(false);
                            }
                        }

                        // Only Failed stops the loop; any other status lets the next
                        // characteristic install. Characteristics with no handler are skipped
                        // silently.
                        if (result.ExecutionStatus == ExecutionStatus.Failed)
                        {
                            this.logger.LogError("Installation of profile failed : {Type}", characteristics[index].Type);
                            isProfileInstallationSuccess = false;
                            if (characteristics[index].Type.Equals("com.lanvaren.winrt.encryption"))
                            {
                                // Removing the stored id means a failed encryption install does
                                // not leave its profile id recorded.
                                await this.agentSettingBusiness.DeleteAgentSettingAsync("BitlockerProfileUniqueId").ConfigureAwait(false);
                            }
                            // Example: with three characteristics and a failure at index 2, index
                            // stays 2, so only characteristics 0 and 1 are rolled back and the
                            // failing one is not.
                            break;
                        }
                    }
                    index++;
                }
                if (!isProfileInstallationSuccess)
                {
                    // Nothing has been persisted yet at this point, so undoing the installed
                    // characteristics is the whole rollback.
                    await this.DeleteInstalledPayloadAsync(characteristics, index).ConfigureAwait(false);
                    return result;
                }
                // Without a Uuid, or when the first characteristic is the shared-device type, the
                // install counts as complete but no profile, group or setting records are written.
                if (string.IsNullOrEmpty(provisioningDoc.Uuid) || characteristics[0].Type == "com.lanvaren.shareddevice")
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
                }
                // Passed to SetUserSidIfUserContextProfileOrDefault, which decides which SID the
                // saved profile record carries.
                var currentUser = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                var profileModel = new ProfilexModel()
                {
                    Name = provisioningDoc.Name,
                    UniqueId = provisioningDoc.Uuid,
                    Status = "Success",
                    UserId = provisioningDoc.UserId,
                    ProfileUuid = provisioningDoc.ProfileUuid,
                    Version = provisioningDoc.Version,
                    ProfileContext = provisioningDoc.ProfileExecutionContext.ToString().ToUpper(),
                    ProfileTarget = profileTarget,
                    CreatedOn = provisioningDoc.CreatedOn ?? string.Empty
                };
                profileModel.SetUserSidIfUserContextProfileOrDefault(currentUser);
                // Saved before the groups, because each group uses the profile's CompositeKey as
                // its ProfileId.
                await this.profilexBusiness.SaveProfilexBusinessAsync(profileModel).ConfigureAwait(false);
                index = 0;
                while (index < characteristics.Length)
                {
                    // This try covers one characteristic, so a failed group save is logged and the
                    // remaining characteristics are still persisted; the profile record stays
                    // saved either way.
                    try
                    {
                        var character = characteristics[index];
                        var profileGroupModel = new ProfileGroupModel()
                        {
                            Id = character.Uuid,
                            Name = provisioningDoc.Name,
                            ProfileId = profileModel.CompositeKey,
                            Type = character.Type,
                            ProfileExecutionContext = provisioningDoc.ProfileExecutionContext,
                            UserId = provisioningDoc.UserId,
                            CreatedOn = provisioningDoc.CreatedOn ?? string.Empty
                        };
                        await this.profileGroupBusiness.SaveProfileGroupBusinessAsync(profileGroupModel).ConfigureAwait(false);
                        var profileSettings = parserHelper.GetProfileSettings(character.Payload);
                        // For the registry-operation type the whole raw payload is also stored as
                        // a setting named "characteristic", alongside the parsed keys.
                        if (character.Type == "com.lanvaren.winrt.registryoperation")
                        {
                            profileSettings.Add("characteristic", character.Payload);
                        }
                        // StaticRecoveryKey is dropped from the encryption settings so its value
                        // is not written to the settings store.
                        if (character.Type == "com.lanvaren.winrt.encryption" && profileSettings.ContainsKey("StaticRecoveryKey"))
                        {
                            profileSettings.Remove("StaticRecoveryKey");
                        }
                        foreach (var entry in profileSettings)
                        {
                            try
                            {
                                // Each setting gets a new Guid as its id and links to its group
                                // through the characteristic's Uuid, which is also the group's Id.
                                var profileGroupSettingsModel = new ProfileGroupSettingModel()
                                {
                                    Id = Guid.NewGuid().ToString(),
                                    Name = entry.Key,
                                    ProfileGroupId = character.Uuid,
                                    Value = entry.Value,
                                };
                                // This inner catch lets one failed setting be logged while the
                                // other settings of the same group are still saved.
                                await this.profileGroupSettingBusiness.SaveProfileGroupSettingsBusinessAsync(profileGroupSettingsModel).ConfigureAwait(false);
                            }
                            catch (Exception ex)
                            {
                                this.logger.LogError(ex, "Save failed for Profile {profileKey}", entry.Key);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Save failed for Profile {provisioningdocName}", provisioningDoc.Name);
                    }
                    index++;
                }
                // Reached only when every characteristic installed and the records were written;
                // the early returns above skip it.
                await this.PostProfileInstallationTaskAsync(characteristics).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Processing Command Payload failed.");
                // The exception is logged and swallowed; the caller receives an ExecutionResult
                // with no status set here.
                return new ExecutionResult();
            }
            finally
            {
                try
                {
                    // Runs on every exit after the semaphore was acquired, including the early
                    // returns, so the credential-in-progress flag is always written back to
                    // "false".
                    await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
                    {
                        Key = "CredentialProfileInProgress",
                        Value = "false"
                    }).ConfigureAwait(false);
                }
                finally
                {
                    // Nested in its own finally so the semaphore is released even if saving the
                    // setting throws; otherwise every later install would wait forever.
                    this.semaphoreSlim.Release();
                }
            }
            // Reached only after the full install and persist path; all other outcomes return from
            // inside the try or catch.
            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
        }

        /// <summary>
        /// Uninstalls the characteristics before the given index (the index is exclusive), in their
        /// original order. Encryption and intelcloud characteristics are left installed and only
        /// logged.
        /// </summary>
        private async Task DeleteInstalledPayloadAsync(Characteristic[] characteristics, int index)
        {
            var count = 0;
            while (count < index)
            {
                if (characteristics[count].Type == "com.lanvaren.winrt.encryption" || characteristics[count].Type == "com.lanvaren.winrt.intelcloud")
                {
                    this.logger.LogDebug("Not uninstalling the profile: {profile}", characteristics[count].Type);
                }
                else
                {
                    // A new handler is built for each characteristic; types the factory cannot map
                    // give null and are skipped.
                    var profileHandler = profileHandlerFactory.CreateObject(characteristics[count]);
                    if (profileHandler != null)
                    {
                        this.logger.LogDebug("InstallProfileHandler: Uninstalling profile of characteristic {characteristic} with handler of type {handlerType}.", characteristics[count], profileHandler.GetType().Name);
                        await profileHandler.UnInstallProfileAsync(characteristics[count]).ConfigureAwait(false);

                    }
                }
                count++;
            }
        }

        /// <summary>
        /// The encryption check comes first, so a payload that holds both encryption and BIOS
        /// characteristics only triggers the subscription request, not the BIOS sample.
        /// </summary>
        private async Task PostProfileInstallationTaskAsync(Characteristic[] characteristics)
        {
            if (characteristics.Any(characteristic => characteristic.Type == "com.lanvaren.winrt.encryption"))
            {
                // The subscription is handed to the system process over IPC rather than handled in
                // this process.
                await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.BitlockerSubscribe, 
                    RequestObject = "BitlockerSubscribe",
                }).ConfigureAwait(false);
            }
            else if (characteristics.Any(characteristic => characteristic.Type == "com.lanvaren.winrt.bios"))
            {
                await this.SendBiosSampleImmediatelyAsync().ConfigureAwait(false);
            }
        }

        private async Task SendBiosSampleImmediatelyAsync()
        {
            // Sends a BIOS sample right away; the boolean result only chooses which log line is
            // written, and a false result does not fail the install.
            var result = await this.sampleSender.SendSampleAsync(SampleType.Bios).ConfigureAwait(false);
            if (result)
            {
                this.logger.LogDebug("Successfully installed profile on the device.");
            }
            else
            {
                this.logger.LogError("Error occurred in sending the sample to the server.");
            }
        }

        /// <summary>
        /// Looks up an earlier install by the document's Uuid and the active user's SID; when none
        /// exists it returns at once, treating this as a fresh install.
        /// </summary>
        private async Task CheckAndDeleteProfileAsync(ProvisioningDoc provisioningDoc)
        {
            try
            {
                var currentUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
                var profileId = provisioningDoc.Uuid;
                var profile = await profilexBusiness.SelectProfilexByUdidAsync(profileId, currentUserSid).ConfigureAwait(false);
                if (profile == null)
                {
                    this.logger.LogDebug("Fresh install of the profile: {profileId}", profileId);
                    return;
                }
                var profileGroups = await profileGroupBusiness.SelectProfileGroupsAsync(profile.CompositeKey).ConfigureAwait(false);
                // Set when any stored group is of the OEM type; such a group keeps the stored
                // profile record from being deleted below.
                var oemUpdateType = false;
                foreach (var profileGroup in profileGroups)
                {
                    this.logger.LogDebug("Profile type: {Type} ", profileGroup.Type);
                    if (profileGroup.Type == "com.lanvaren.winrt.oem")
                    {
                        oemUpdateType = true;
                    }
                    else
                    {
                        // The handler is built from the group's Type alone, since only the stored
                        // group, not its original payload, is available here.
                        var profileHandler = profileHandlerFactory.CreateObject(new Characteristic { Type = profileGroup.Type });
                        if (!IsUninstallProfilesExempted(profileGroup))
                        {
                            this.logger.LogInformation("Profile handler creation {Message}", profileHandler == null ? "failed with invalid type " + profileGroup.Type : "Successful");

                            if (profileHandler != null)
                            {
                                // Uninstalls by the stored group Id, unlike the rollback path,
                                // which passes the full characteristic.
                                await profileHandler.UnInstallProfileAsync(profileGroup.Id).ConfigureAwait(false);
                            }
                        }
                        else if (profileGroup.Type == "com.lanvaren.winrt.encryption")
                        {
                            // An existing encryption group is not uninstalled; its suspended flag
                            // is only reset to "false" before the reinstall.
                            await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
                            {
                                Key = "IsBitlockerSuspended",
                                Value = "false"
                            }).ConfigureAwait(false);
                        }
                    }
                }
                if (!oemUpdateType)
                {
                    // The third argument is passed as true; the profile record is deleted only
                    // when no OEM group was found.
                    await profilexBusiness.DeleteProfilexByUdidAsync(profile.UniqueId, currentUserSid, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Every failure during the lookup or teardown is logged and swallowed, so the
                // caller goes on with the new install.
                this.logger.LogError(ex, "Exception");
            }
        }

        /// <summary>
        /// Encryption, OEM and intelcloud groups are never uninstalled by
        /// CheckAndDeleteProfileAsync; OEM groups are already handled before this check is reached.
        /// </summary>
        private bool IsUninstallProfilesExempted(ProfileGroupModel profileGroupModel)
        {
            return profileGroupModel.Type == "com.lanvaren.winrt.encryption" ||
                profileGroupModel.Type == "com.lanvaren.winrt.oem" ||
                profileGroupModel.Type == "com.lanvaren.winrt.intelcloud";
        }

        /// <summary>
        /// Returns true only when the first encryption characteristic is not limited to the device
        /// context, no logged-in user validates, and either the PIN or the password-fallback
        /// setting is "True". In every other case it returns false, and so does a null array.
        /// </summary>
        private async Task<bool> ValidateAndBlockPayloadAsync(Characteristic[] profileCharacteristic)
        {
            var characteristic = profileCharacteristic?.FirstOrDefault(x => x.Type.Equals("com.lanvaren.winrt.encryption"));

            if (characteristic is not null && !characteristic.LoadedOnlyDeviceContext)
            {
                var profileSettings = parserHelper.GetProfileSettings(characteristic.Payload);
                // A missing key leaves the out value null, and string.Equals with null never
                // matches "True", so absent settings do not block.
                profileSettings.TryGetValue("EnforceAuthenticationPin", out var enforceAuthenticationPin);
                profileSettings.TryGetValue("UsePasswordIfTpmNotAvailable", out var usePasswordIfTpmNotAvailable);

                if (!await profileHelper.ValidateLoggedInUserAsync().ConfigureAwait(false))
                {
                    // The comparison ignores case, so a setting of "true" or "TRUE" also blocks,
                    // while "1" or "yes" does not.
                    if (string.Equals(usePasswordIfTpmNotAvailable, "True", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(enforceAuthenticationPin, "True", StringComparison.OrdinalIgnoreCase))
                    {
                        this.logger.LogError("Payload processing is blocked as there is device level Bit locker profile with user password or pin enabled and there is no user logged in.");
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
