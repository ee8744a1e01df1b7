/*
 * Applies ADMX profiles through IAdmxCommandExecutor and records successful ones through
 * IAdmxProfileDataService. InstallAdmxProfilesAsync reads the login state once and applies
 * profiles in CreatedTime order. Each profile's install settings are wrapped in a
 * userEnvironmentSettings XML document, and the profile is saved only when its apply returns
 * Success. Results are keyed by ProfileUuid, and a profile with an empty ProfileUuid is applied
 * but neither recorded nor saved. The read and revert-check methods forward to the data service
 * and turn any exception into an empty result or false.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.BaselineGPO.AdmxProfile
{
    /// <summary>
    /// Manager class for handling ADMX profile operations including installation and removal.
    /// </summary>
    public class AdmxProfileManager : IAdmxProfileManager
    {
        private readonly ILogger<AdmxProfileManager> logger;
        private readonly IHelper helper;
        private readonly IAdmxCommandExecutor admxCommandExecutor;
        private readonly IAdmxProfileDataService admxProfileDataService;

        /// <summary>
        /// Builds the XML passed to ApplyPolicySettings by putting the raw content into the p
        /// attribute of a single Gpo setting. SecurityElement.Escape encodes quotes, ampersands and
        /// angle brackets so they cannot end the attribute; for example, a&lt;b"c becomes
        /// a&amp;lt;b&amp;quot;c.
        /// </summary>
        private static string GetPolicyContentFromTag(string content)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><userEnvironmentSettings><setting type=\"Gpo\" p=\"" + System.Security.SecurityElement.Escape(content) + "\"/></userEnvironmentSettings>";
        }
        /// <summary>
        /// Initializes a new instance of the AdmxProfileManager class.
        /// </summary>
        public AdmxProfileManager(ILogger<AdmxProfileManager> logger, IHelper helper, IAdmxCommandExecutor admxCommandExecutor, IAdmxProfileDataService admxProfileDataService)
        {
            this.logger = logger;
            this.helper = helper;
            this.admxCommandExecutor = admxCommandExecutor;
            this.admxProfileDataService = admxProfileDataService;
        }

        /// <summary>
        /// Installs ADMX profiles by applying policy settings and saving them to the database.
        /// </summary>
        /// <param name="profiles">The collection of ADMX profiles to install.</param>
        public async Task<Dictionary<Guid, ExecutionResult>> InstallAdmxProfilesAsync(IEnumerable<AdmxDduiProfileEntity> profiles)
        {
            // Null or empty input returns this empty dictionary. After an exception, the
            // dictionary holds whatever was recorded before it, plus the entries added by
            // HandleProfileFailures.
            var results = new Dictionary<Guid, ExecutionResult>();
            if (profiles == null || !profiles.Any())
            {
                logger.LogDebug("Admx Profiles collection is empty.");
                return results;
            }
            try
            {
                // The login state is read once before the loop, so every user-context profile in
                // this call sees the same value.
                bool isLoggedInUser = helper.IsLoggedOn();

                // Sort profiles by creation order before processing
                foreach (var profile in profiles.OrderBy(x => x.CreatedTime))
                {
                    // ApplyProfileAsync catches its own exceptions and returns Failed, so one
                    // failing profile does not stop the rest.
                    var result = await ApplyProfileAsync(profile, isLoggedInUser).ConfigureAwait(false);
                    // A profile whose ProfileUuid is Guid.Empty is still applied, but it gets no
                    // entry in results and no database row; only the log below records it.
                    if (profile.ProfileUuid != Guid.Empty)
                    {
                        // A later profile with the same ProfileUuid overwrites the earlier result.
                        results[profile.ProfileUuid] = result;

                        // If result is successful, save admx profile in db
                        if (result.ExecutionStatus == ExecutionStatus.Success)
                        {
                            // The boolean returned by the save is ignored, so a failed save leaves
                            // the Success result in place.
                            await admxProfileDataService.SaveAdmxProfileDetailsInDbAsync(profile).ConfigureAwait(false);
                        }

                        logger.LogDebug("ADMX profile - {Name} {ProfileUuid} created On {CreatedOn} applied with status {Status}.", profile.Name, profile.ProfileUuid, profile.CreatedTime.ToString("o"), result.ExecutionStatus);
                    }
                    else
                    {
                        logger.LogDebug("ADMX profile - {Name} created On {CreatedOn} applied with status {Status}.", profile.Name, profile.CreatedTime.ToString("o"), result.ExecutionStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to install Admx profiles.");
                // Profiles that already have a result keep it. Every other non-empty ProfileUuid
                // is marked Failed, including profiles the loop had not reached yet.
                HandleProfileFailures(profiles.Select(profile => profile.ProfileUuid), results);
            }

            return results;
        }

        /// <summary>
        /// Restores policies with restoreOnlyUserPolicies set to false and the current login state.
        /// A true return only means RestorePolicies did not throw.
        /// </summary>
        public bool RevertAllAdmxProfiles()
        {
            try
            {
                var isLoggedInUser = helper.IsLoggedOn();
                logger.LogDebug("Reverting all ADMX profiles.");
                admxCommandExecutor.RestorePolicies(isLoggedInUser, false);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to revert Admx profiles.");
                return false;
            }
        }

        /// <summary>
        /// Gets all ADMX profiles from the database asynchronously.
        /// </summary>
        /// <returns>A collection of ADMX profile entities.</returns>
        public async Task<IEnumerable<AdmxDduiProfileEntity>> GetAdmxProfilesAsync()
        {
            try
            {
                logger.LogDebug("Retrieving ADMX profiles from data service.");
                var profileGroupModels = await admxProfileDataService.GetAdmxProfilesByGroupsAsync().ConfigureAwait(false);
                return await admxProfileDataService.GetAdmxProfileEntitiesAsync(profileGroupModels).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to retrieve ADMX profile entities.");
                return Enumerable.Empty<AdmxDduiProfileEntity>();
            }
        }


        /// <summary>
        /// Gets all ADMX profiles from the database asynchronously, with the option to exclude a specific profile.
        /// </summary>
        /// <param name="profileToExclude">The profile group ID to exclude from the results.</param>
        /// <returns>A collection of ADMX profile entities.</returns>
        public async Task<IEnumerable<AdmxDduiProfileEntity>> GetFilteredAdmxProfilesAsync(string profileToExclude)
        {
            try
            {
                logger.LogDebug("Retrieving filtered ADMX profiles from data service.");
                var profileGroupModels = await admxProfileDataService.GetAdmxProfilesByGroupsAsync().ConfigureAwait(false);
                // The exclusion uses ordinal, case-sensitive equality on the group Id. It filters
                // before conversion, so the excluded group's settings are never queried.
                return await admxProfileDataService.GetAdmxProfileEntitiesAsync(profileGroupModels.Where(p => p.Id != profileToExclude)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to retrieve filtered ADMX profile entities.");
                return Enumerable.Empty<AdmxDduiProfileEntity>();
            }
        }

        /// <summary>
        /// Checks if any of the provided ADMX profiles require a revert before being installed.
        /// </summary>
        /// <param name="profileEntities">Profile entities to check.</param>
        /// <returns>True if revert is required, false otherwise.</returns>
        public async Task<bool> IsRevertRequired(IEnumerable<AdmxDduiProfileEntity> profileEntities)
        {
            try
            {
                // Exceptions from the data service are logged and reported as false, meaning no
                // revert. This includes ToDictionary rejecting duplicate stored UniqueIds.
                return await admxProfileDataService.IsRevertRequired(profileEntities).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to determine if revert is required for ADMX profiles.");
                return false;
            }
        }

        private async Task<ExecutionResult> ApplyProfileAsync(AdmxDduiProfileEntity profile, bool isLoggedInUser)
        {
            try
            {
                // Only the System context counts as machine mode. Any other context is applied as
                // user policy and needs a logged-in user; without one the profile fails without
                // touching policy.
                bool isMachineMode = profile.ProfileExecutionContext == VELVEREN.Win32.Agent.Entity.ProfileExecutionContext.System;
                if (!isMachineMode && !isLoggedInUser)
                {
                    logger.LogDebug("Skipping ADMX profile {ProfileUuid} for user context as no user is logged in.", profile.ProfileUuid);
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }

                // Only InstallSettings is applied here.
                return await ProcessProfileFromEntityAsync(isMachineMode, profile.Profile.InstallSettings).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to apply Admx profile {ProfileUuid}.", profile.ProfileUuid);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        /// <summary>
        /// Runs synchronously and wraps its result in Task.FromResult. Blank content, a false
        /// return from ApplyPolicySettings, and an exception all end as Failed.
        /// </summary>
        private Task<ExecutionResult> ProcessProfileFromEntityAsync(bool isMachineMode, string content)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(content))
                {
                    logger.LogDebug("ADMX Profile policy content is empty.");
                    return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
                }

                var policyContent = GetPolicyContentFromTag(content);
                // revertLatest is left at its default of false.
                if (admxCommandExecutor.ApplyPolicySettings(isMachineMode, policyContent))
                {
                    logger.LogDebug("ADMX Profile settings applied successfully.");
                    return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to execute ADMX Profile settings.");
            }

            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
        }
        /// <summary>
        /// Only fills gaps: Guid.Empty and ProfileUuids already in results are skipped, so earlier
        /// results are never overwritten.
        /// </summary>
        private void HandleProfileFailures(IEnumerable<Guid> profileUuids, Dictionary<Guid, ExecutionResult> results)
        {
            foreach (var uuid in profileUuids)
            {
                if (uuid != Guid.Empty && !results.ContainsKey(uuid))
                {
                    results[uuid] = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }
            }
        }
    }
}
