/*
 * Reads and writes ADMX profile records through the business-layer interfaces passed to the
 * constructor. Profile groups of the ADMX component type are loaded. Each group's setting rows
 * become a name-to-value dictionary, which is parsed into an AdmxProfileEntity and wrapped in an
 * AdmxDduiProfileEntity, and the results are ordered by creation time. Saving writes one profile
 * row, one group row linked to it, and two setting rows linked to the group through a fresh GUID.
 * IsRevertRequired compares incoming version strings with the stored profile rows for the active
 * user's SID and deletes each stored row that an incoming profile supersedes.
 */
using Microsoft.Extensions.Logging;
using Core.Business;
using Core.Model;
using System.Globalization;
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.BaselineGPO.AdmxProfile
{
    /// <summary>
    /// Service class for managing ADMX profile operations.
    /// Handles profile persistence, retrieval, and revert operations.
    /// </summary>
    public class AdmxProfileDataService : IAdmxProfileDataService
    {
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly IParserHelper parserHelper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger<AdmxProfileDataService> logger;

        /// <summary>
        /// Initializes a new instance of the AdmxProfileDataService class.
        /// </summary>
        public AdmxProfileDataService(
            IProfilexBusiness profilexBusiness,
            IProfileGroupBusiness profileGroupBusiness,
            IProfileGroupSettingBusiness profileGroupSettingBusiness,
            IParserHelper parserHelper,
            IUserMapBusiness userMapBusiness,
            ILogger<AdmxProfileDataService> logger)
        {
            this.profilexBusiness = profilexBusiness;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.parserHelper = parserHelper;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Gets all ADMX profile groups from the database asynchronously.
        /// </summary>
        /// <returns>An array of ADMX ProfileGroupModel.</returns>
        public async Task<ProfileGroupModel[]> GetAdmxProfilesByGroupsAsync()
        {
            //componentType com.lanvaren.winrt.admx
            return await profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.admx");
        }

        /// <summary>
        /// Converts profile group models to AdmxDduiProfileEntity objects asynchronously.
        /// </summary>
        /// <param name="profileGroupModels">The profile groups to convert.</param>
        /// <returns>A collection of AdmxDduiProfileEntity objects.</returns>
        public async Task<IEnumerable<AdmxDduiProfileEntity>> GetAdmxProfileEntitiesAsync(IEnumerable<ProfileGroupModel> profileGroupModels)
        {
            // The result lists entities whose CreatedOn could not be parsed first, in input order,
            // followed by dated entities in ascending UTC order.
            return await ConvertToAdmxDduiProfileEntitiesAsync(profileGroupModels);
        }


        /// <summary>
        /// Determines if revert is required by comparing profile versions.
        /// </summary>
        /// <param name="profileEntities">Profile entities to check.</param>
        /// <returns>True if revert is required, otherwise false.</returns>
        public async Task<bool> IsRevertRequired(IEnumerable<AdmxDduiProfileEntity> profileEntities)
        {
            // Null or empty input returns false before any database call, so the active user SID
            // is never looked up.
            if (profileEntities == null || !profileEntities.Any())
            {
                logger.LogDebug("No ADMX profiles found to check for revert requirement.");
                return false;
            }

            // Stored profiles are selected for the active user's SID, and the same SID is passed
            // to each delete below.
            string currentUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            ProfilexModel[] existingProfileModels = await profilexBusiness.SelectAllProfilexAsync(currentUserSid).ConfigureAwait(false);

            if (existingProfileModels == null || !existingProfileModels.Any())
            {
                logger.LogDebug("No existing profiles found in DB.");
                return false;
            }

            // Build a map for O(1) lookups
            var existingProfileMap = existingProfileModels.ToDictionary(p => p.UniqueId, StringComparer.OrdinalIgnoreCase);

            // The flag only accumulates and the loop never stops early, so every superseded stored
            // row is deleted. ToDictionary above throws ArgumentException if two stored rows share
            // a UniqueId when case is ignored.
            bool revertRequired = false;

            foreach (var admxProfile in profileEntities)
            {
                // An incoming Uuid is matched against stored UniqueId values, ignoring case. An
                // incoming profile with no stored row is skipped and cannot cause a revert.
                if (existingProfileMap.TryGetValue(admxProfile.Uuid, out var matchingProfile))
                {
                    bool isIncomingVersionNumberValid = int.TryParse(admxProfile.Version, out int incomingVersion);
                    bool isExistingVersionNumberValid = int.TryParse(matchingProfile!.Version, out int existingVersion);
                    // A revert is needed when the incoming version parses as an int and is either
                    // greater than a parseable stored version or the stored version does not
                    // parse. For example, incoming "5" against stored "3" reverts, "3" against "3"
                    // or "2" against "3" does not, "4" against "x" reverts, and an incoming
                    // version that does not parse never reverts.
                    if ((isIncomingVersionNumberValid && isExistingVersionNumberValid && incomingVersion > existingVersion) || 
                        isIncomingVersionNumberValid && !isExistingVersionNumberValid)
                    {
                        logger.LogDebug("Profile {ProfileName} with UUID {ProfileUuid} requires revert. Incoming version: {IncomingVersion}, DB version: {DbVersion}",
                            admxProfile.Name, admxProfile.ProfileUuid, incomingVersion, isExistingVersionNumberValid ? existingVersion.ToString() : "Invalid");
                        // The stored row is deleted during the check itself, keyed by its own
                        // UniqueId and the active SID, before the flag is set.
                        await profilexBusiness.DeleteProfilexByUdidAsync(matchingProfile.UniqueId, currentUserSid, true).ConfigureAwait(false);
                        revertRequired = true;
                    }
                }
            }

            return revertRequired;
        }

        /// <summary>
        /// Saves an ADMX profile to the database asynchronously.
        /// </summary>
        /// <param name="profile">The profile to save.</param>
        /// <returns>True if the profile is saved successfully, false otherwise.</returns>
        public async Task<bool> SaveAdmxProfileDetailsInDbAsync(AdmxDduiProfileEntity profile)
        {
            try
            {
                // Every step is inside the outer try, so any exception is logged and turned into a
                // false return, including one rethrown from a setting save.
                string currentUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);

                // CreatedTime is written in the round-trip "o" format, the same format
                // ConvertToAdmxDduiProfileEntitiesAsync parses back. DateTime.MinValue is stored
                // as an empty string, which that method treats as undated.
                string createdTime = profile.CreatedTime != DateTime.MinValue ? profile.CreatedTime.ToString("o", CultureInfo.InvariantCulture) : string.Empty;
                // Status is always written as "Success", and the manager's
                // InstallAdmxProfilesAsync calls this method only after an apply returned Success.
                // ProfileContext stores the execution context's enum name in upper case.
                var profileModel = new ProfilexModel
                {
                    Name = profile.Name,
                    UniqueId = profile.Uuid,
                    Status = "Success",
                    UserId = profile.UserId,
                    ProfileUuid = profile.ProfileUuid.ToString(),
                    Version = profile.Version,
                    ProfileContext = profile.ProfileExecutionContext.ToString().ToUpper(),
                    ProfileTarget = profile.ProfileTarget,
                    CreatedOn = createdTime
                };

                profileModel.SetUserSidIfUserContextProfileOrDefault(currentUserSid);
                await profilexBusiness.SaveProfilexBusinessAsync(profileModel).ConfigureAwait(false);

                // This GUID becomes the group row's Id and the ProfileGroupId of both setting
                // rows, which is how GetProfileSettingsAsync finds the settings again.
                string payloadIdAwCommandPrefix = Guid.NewGuid().ToString();
                // The group row points back to the profile row through CompositeKey and stores the
                // profile's command type as Type.
                await profileGroupBusiness.SaveProfileGroupBusinessAsync(new ProfileGroupModel
                {
                    Id = payloadIdAwCommandPrefix,
                    Name = profile.Name,
                    ProfileId = profileModel.CompositeKey,
                    Type = profile.Profile.AwCommandType,
                    ProfileExecutionContext = profile.ProfileExecutionContext,
                    UserId = profile.UserId,
                    CreatedOn = createdTime
                    
                }).ConfigureAwait(false);

                // These two keys are stored as setting Names. When the profile is read back, they
                // come back as the dictionary keys handed to ParseProfileEntity.
                var settingsToSave = new Dictionary<string, string>
                {
                    { "InstallSettings", profile.Profile.InstallSettings },
                    { "RemoveSettings", profile.Profile.RemoveSettings }
                };

                // Each setting save has its own catch, which logs the failed setting and rethrows,
                // so the method returns false when a setting could not be saved.
                foreach (var entry in settingsToSave)
                {
                    // Rows are written one at a time in dictionary order. Rows saved before a
                    // failure stay in place, since nothing here removes them.
                    try
                    {
                        await profileGroupSettingBusiness.SaveProfileGroupSettingsBusinessAsync(new ProfileGroupSettingModel()
                        {
                            Id = Guid.NewGuid().ToString(),
                            Name = entry.Key,
                            ProfileGroupId = payloadIdAwCommandPrefix,
                            Value = entry.Value
                        }).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Save failed for Profile {ProfileKey}", entry.Key);
                        throw;
                    }
                }

                // True means the profile, group and settings rows were written.
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Save failed for Profile {Name} ProfileUuid : {ProfileUuid}", profile.Name, profile.ProfileUuid);
            }
            return false;
        }

        /// <summary>
        /// Converts a collection of ProfileGroupModel to AdmxDduiProfileEntity asynchronously.
        /// </summary>
        private async Task<IEnumerable<AdmxDduiProfileEntity>> ConvertToAdmxDduiProfileEntitiesAsync(IEnumerable<ProfileGroupModel> profileGroupModels)
        {
            // Dated and undated entities are collected in separate lists so that the undated ones
            // can come first and only the dated ones are sorted.
            var admxProfilesWithDate = new List<AdmxDduiProfileEntity>();
            var admxProfilesWithoutDate = new List<AdmxDduiProfileEntity>();

            foreach (var admxProfileGroup in profileGroupModels)
            {
                logger.LogDebug("Fetching settings for Admx profile group with name: {ProfileName}, profileId: {ProfileId}", admxProfileGroup.Name, admxProfileGroup.ProfileId);
                // Settings are queried by group Id, one query per group, awaited in sequence.
                var settingsDict = await GetProfileSettingsAsync(admxProfileGroup.Id).ConfigureAwait(false);
                // The parser result is cast directly, so a different entity type throws
                // InvalidCastException. The manager's GetAdmxProfilesAsync catches it and returns
                // an empty result.
                var admxProfileEntity = (AdmxProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.admx", settingsDict);

                // Only Name, Profile, ProfileExecutionContext and, below, CreatedTime are set
                // here; Uuid, Version and ProfileUuid are not assigned.
                var profile = new AdmxDduiProfileEntity
                {
                    Name = admxProfileGroup.Name,
                    Profile = admxProfileEntity,
                    ProfileExecutionContext = admxProfileGroup.ProfileExecutionContext
                };

                // A CreatedOn that is empty or not in exact "o" format is logged and the entity is
                // treated as undated.
                if (!string.IsNullOrEmpty(admxProfileGroup.CreatedOn) &&
                    DateTimeOffset.TryParseExact(
                        admxProfileGroup.CreatedOn,
                        "o",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.RoundtripKind,
                        out DateTimeOffset parsedDate))
                {
                    // RoundtripKind honours the offset or Z in the stored string, and UtcDateTime
                    // normalises the value so that all dated entities sort on the same clock.
                    profile.CreatedTime = parsedDate.UtcDateTime;
                    admxProfilesWithDate.Add(profile);
                }
                else
                {
                    logger.LogWarning("Failed to parse CreatedOn date for profile name: {ProfileName}, profile Id: {ProfileId}", admxProfileGroup.Name, admxProfileGroup.ProfileId);
                    admxProfilesWithoutDate.Add(profile);
                }
            }

            // For example, groups A (undated), B (later time) and C (earlier time) come back as A,
            // C, B. OrderBy is stable, so entities with equal times keep their input order.
            return admxProfilesWithoutDate.Concat(admxProfilesWithDate.OrderBy(p => p.CreatedTime));
        }

        /// <summary>
        /// Gets profile settings from the database asynchronously.
        /// </summary>
        private async Task<Dictionary<string, string>> GetProfileSettingsAsync(string profileGroupId)
        {
            var profileGroupSettingModels = await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(profileGroupId).ConfigureAwait(false);
            var settingsDict = new Dictionary<string, string>();

            // The Where is evaluated lazily against the dictionary being filled, so the first row
            // wins for a repeated Name. Rows (InstallSettings, "a") then (InstallSettings, "b")
            // give "a".
            foreach (var profileGroupSetting in profileGroupSettingModels.Where(setting => !settingsDict.ContainsKey(setting.Name)))
            {
                settingsDict.Add(profileGroupSetting.Name, profileGroupSetting.Value);
            }

            return settingsDict;
        }
    }
}
