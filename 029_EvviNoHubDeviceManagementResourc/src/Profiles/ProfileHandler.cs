/*
 * Turns incoming profile payloads into ProfilePayloadEntity records and passes them to the install
 * or uninstall handlers, which report back with ExecutionResult values. GetProfilePayloadList is
 * the common first step: it returns either the payload's own settings list or the generated
 * settings decoded from the DDUI payload. A single install runs between two BIOS password steps. A
 * batch install splits each profile into one entity per setting, sends the admx-typed entities to
 * the ADMX executor in one call, then installs the rest in order, collecting results keyed by
 * profile UUID. Uninstall rebuilds an entity from the stored record and runs removal XML through
 * the uninstall command handler.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx;
using VELVEREN.Win32.Utilities.Extensions;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.DeviceManagementResources.BiosPassword;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Profiles
{
    public class ProfileHandler : IProfileHandler
    {
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly IProfilexBusiness profilexBusiness;
        private readonly ICommandHandlerFactory commandHandlerFactory;
        private readonly IResetBiosPasswordHandler resetBiosPasswordHandler;
        private readonly IInstallProfileHandler installProfileHandler;
        private readonly IAdmxProfileExecutor admxProfileExecutor;
        private readonly ILogger<ProfileHandler> logger;

        /// <summary>
        /// A payload without a "PayloadType" key counts as not matching. Otherwise the value is
        /// compared with ordinal, case-sensitive equality, so a type that differs only in letter
        /// case does not match.
        /// </summary>
        private static bool IsPayloadOfType(Dictionary<string, string> payload, string typeToCheck)
        {
            return payload.TryGetValue("PayloadType", out string payloadType) &&
                   payloadType == typeToCheck;
        }

        public ProfileHandler(IParserHelper parserHelper,
            IProfileHelper profileHelper,
            IProfilexBusiness profilexBusiness,
            IResetBiosPasswordHandler resetBiosPasswordHandler,
            IInstallProfileHandler installProfileHandler,
            ICommandHandlerFactory commandHandlerFactory,
            IAdmxProfileExecutor admxProfileInstaller,
            ILogger<ProfileHandler> logger)
        {
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.profilexBusiness = profilexBusiness;
            this.resetBiosPasswordHandler = resetBiosPasswordHandler;
            this.installProfileHandler = installProfileHandler;
            this.commandHandlerFactory = commandHandlerFactory;
            this.admxProfileExecutor = admxProfileInstaller;
            this.logger = logger;
        }

        public async Task<ExecutionResult> InstallProfileAsync(ProfilePayload profilePayload)
        {
            var (success, payloadList) = GetProfilePayloadList(profilePayload);
            // A payload list that cannot be decoded gives InProgress, not a failure status, and
            // neither BIOS step runs. A non-DDUI profile always reports success here, even if its
            // PayloadList is null.
            if (success is false)
            {
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.InProgress
                };
            }

            var profilePayloadEntity = new ProfilePayloadEntity
            {
                Name = profilePayload.Name,
                ProfileUuid = profilePayload.Uuid,
                ProfileUniqueKey = profilePayload.UniqueKey,
                Version = profilePayload.Version,
                CreatedOn = DateTimeOffset.TryParseExact(profilePayload.CreatedOn, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out _) ? profilePayload.CreatedOn : string.Empty,
                ProfileContext = string.Equals(profilePayload.Context, "USER", StringComparison.OrdinalIgnoreCase) ? ProfileExecutionContext.User : ProfileExecutionContext.Device,
                AllowRemoval = profilePayload.LockOnDevice,
                ProfileTarget = profilePayload.NativeClientPayloadExists ? 2 : 1,
                PayloadList = payloadList,
                LoadedOnlyDeviceContext = profilePayload.LoadedOnlyDeviceContext
            };

            var biosResult = await this.resetBiosPasswordHandler
                .HandleResetBiosPasswordIfApplicableAsync(profilePayload)
                .ConfigureAwait(false);
            // Any BIOS result other than Success is returned as it is, and the profile install is
            // skipped.
            if (biosResult.ExecutionStatus != ExecutionStatus.Success)
            {
                return biosResult;
            }

            var result = await installProfileHandler.ProcessProfilePayloadAsync(profilePayloadEntity).ConfigureAwait(false);

            // The install result is returned only when it is not Success. On success, the result
            // of the applied-password update replaces it, so a failed update is reported even
            // though the profile itself installed.
            if (result.ExecutionStatus == ExecutionStatus.Success)
            {
                result = await this
                    .resetBiosPasswordHandler
                    .UpdateAppliedBiosPasswordIfApplicableAsync(profilePayload)
                    .ConfigureAwait(false);
            }

            return result;
        }

        public async Task<Dictionary<Guid, ExecutionResult>> InstallProfilesAsync(
            IEnumerable<ProfilePayload> profilePayloads)
        {
            var executionResults = new Dictionary<Guid, ExecutionResult>();
            var admxEntities = new List<ProfilePayloadEntity>();
            var nonAdmxEntities = new List<ProfilePayloadEntity>();

            foreach (var profilePayload in profilePayloads)
            {
                var (success, payloadList) = GetProfilePayloadList(profilePayload);

                // When decoding fails or yields no settings, that profile reports InProgress and
                // none of its settings are installed. Processing of the remaining profiles
                // continues.
                if (success is false || payloadList is null || !payloadList.Any())
                {
                    this.logger.LogWarning(
                        "Profile payload generation failed or payload list is null for UUID: {ProfileUuid}",
                        profilePayload.Uuid);
                    executionResults[profilePayload.Uuid] = new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.InProgress
                    };

                    continue;
                }

                foreach (var payload in payloadList)
                {
                    bool isAdmxPayload = IsPayloadOfType(payload, "com.lanvaren.winrt.admx");
                    ProfilePayloadEntity profilePayloadEntity = CreateProfilePayloadEntity(profilePayload, payload);

                    // The signed-in user check runs for every user-context setting, not once per
                    // profile. The call is short-circuited, so it never runs for device-context
                    // settings.
                    bool isUserContextInvalid = profilePayloadEntity.ProfileContext == ProfileExecutionContext.User && !await this.profileHelper.ValidateLoggedInUserAsync().ConfigureAwait(false);
                    if (isUserContextInvalid)
                    {
                        this.logger.LogError("Profile Installation validation failed.");
                        // A rejected setting writes InProgress under the profile's UUID and skips
                        // only that setting. The profile's other settings still go on to be
                        // queued.
                        executionResults[profilePayload.Uuid] = new ExecutionResult
                        {
                            ExecutionStatus = ExecutionStatus.InProgress
                        };

                        continue;
                    }

                    if (isAdmxPayload)
                    {
                        this.logger.LogDebug("Processing ADMX profile payload for UUID: {ProfileUuid}", profilePayload.Uuid);
                        admxEntities.Add(profilePayloadEntity);
                    }
                    else
                    {
                        this.logger.LogDebug("Processing other profile payload for UUID: {ProfileUuid}", profilePayload.Uuid);
                        nonAdmxEntities.Add(profilePayloadEntity);
                    }
                }
            }

            // All ADMX entities from all profiles go to the executor in one call, and this happens
            // before any other setting is installed. Each returned entry is copied into the
            // results by its key.
            if (admxEntities.Count > 0)
            {
                var admxResults = await this.admxProfileExecutor.InstallAdmxProfilesAsync(admxEntities).ConfigureAwait(false);
                foreach (var kvp in admxResults)
                {
                    executionResults[kvp.Key] = kvp.Value;
                }
            }

            // The remaining settings are installed one at a time in input order. Results are keyed
            // by profile UUID, so for a profile with several settings, a result other than Success
            // that is already recorded is kept. For example, two settings of one profile that
            // return Failed and then Success leave Failed in the results.
            foreach (var entity in nonAdmxEntities)
            {
                var result = await this.installProfileHandler.ProcessProfilePayloadAsync(entity).ConfigureAwait(false);
                if (!executionResults.TryGetValue(entity.ProfileUuid, out var existing) || existing.ExecutionStatus == ExecutionStatus.Success)
                {
                    executionResults[entity.ProfileUuid] = result;
                }
            }

            return executionResults;
        }

        /// <summary>
        /// Builds a single-setting entity for the batch path. Unlike the single-install path, it
        /// always sets target 1, does not check the CreatedOn format and does not copy
        /// LoadedOnlyDeviceContext.
        /// </summary>
        private static ProfilePayloadEntity CreateProfilePayloadEntity(ProfilePayload profilePayload, Dictionary<string, string> payload)
        {
            return new ProfilePayloadEntity
            {
                Name = profilePayload.Name,
                ProfileUuid = profilePayload.Uuid,
                ProfileUniqueKey = profilePayload.UniqueKey,
                Version = profilePayload.Version,
                CreatedOn = profilePayload.CreatedOn ?? string.Empty,
                ProfileContext = string.Equals(profilePayload.Context, "USER", StringComparison.OrdinalIgnoreCase)
                    ? ProfileExecutionContext.User
                    : ProfileExecutionContext.Device,
                AllowRemoval = profilePayload.LockOnDevice,
                ProfileTarget = 1,
                PayloadList = new List<Dictionary<string, string>> { payload }
            };
        }

        public async Task<ExecutionResult> UninstallProfileAsync(Guid profileUuid, string userSid)
        {
            ProfilexModel profilex = await profilexBusiness.SelectProfilexByUuidAsync(profileUuid.ToString(), userSid).ConfigureAwait(false);

            // No stored record for this UUID and user means there is nothing to remove, so Success
            // is returned without running any command.
            if (profilex == null)
            {
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.Success
                };
            }

            ProfilePayloadEntity profilePayloadEntity = new ProfilePayloadEntity
            {
                Name = profilex.Name,
                ProfileUuid = new Guid(profilex.ProfileUuid),
                ProfileUniqueKey = profilex.UniqueId,
                Version = profilex.Version,
                ProfileContext = ProfileExecutionContext.Logon,
                PayloadList = new List<Dictionary<string, string>>()
            };

            string xmlData = parserHelper.GetRemoveProvisioningXml(profilePayloadEntity);

            var processCommandEntity = new ProcessCommandEntity
            {
                CommandPayload = xmlData
            };

            // The factory supplies the handler for UninstallProfile, and its result is returned
            // unchanged.
            return await commandHandlerFactory.CreateObject(DeviceQueueCommandType.UninstallProfile)
                .ProcessCommandAsync(processCommandEntity)
                .ConfigureAwait(false);
        }

        private (bool success, List<Dictionary<string, string>> payloadList) GetProfilePayloadList(ProfilePayload profilePayload)
        {
            if (profilePayload.IsDDUIProfile)
            {
                var ddUiProfilePayload = new DDUIProfilePayload();

                try
                {
                    // The DDUI payload is base64 text wrapping a JSON object. The object's
                    // "profile" entry is turned back into JSON text and then deserialized into
                    // DDUIProfilePayload.
                    var decodedPayload = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(profilePayload.DDUIPayload.ConvertFromBase64String());
                    ddUiProfilePayload = JsonConvert.DeserializeObject<DDUIProfilePayload>(decodedPayload["profile"].ToString());
                }
                catch (Exception ex)
                {
                    // Any failure is caught here and turned into (false, null). This covers bad
                    // base64, malformed JSON and a missing "profile" key, which throws
                    // KeyNotFoundException.
                    this.logger.LogError(ex, "Failed to deserialize the DDUI profile payload. Profile UUID: {profileUuid}", profilePayload.Uuid);
                    return (false, null);
                }

                // A profile that decodes but has no generated settings is treated the same as a
                // decode failure.
                if (ddUiProfilePayload is null || ddUiProfilePayload.GeneratedSettings == null || ddUiProfilePayload.GeneratedSettings.Count == 0)
                {
                    this.logger.LogError("DDUI profile payload is empty. Profile UUID: {profileUuid}", profilePayload.Uuid);
                    return (false, null);
                }

                return (true, ddUiProfilePayload.GeneratedSettings);
            }

            // Non-DDUI profiles use their own payload list as given, without checking it for null
            // or empty.
            return (true, profilePayload.PayloadList);
        }
    }
}
