/*
 * Converts ADMX profile payloads into AdmxDduiProfileEntity objects and hands them to
 * IPolicyConflictResolver, collecting one ExecutionResult per profile UUID. Installation runs in
 * two phases. First, PrepareAdmxProfilePayloads parses each payload on its own and records Failed
 * for any that throws. Then the resolver installs the remaining set in one call, and its results
 * are merged into the same dictionary. If that call throws, every prepared profile still without a
 * result is marked Failed. Reinstall and uninstall go straight to the resolver.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.BaselineGPO.AdmxProfile;
using VELVEREN.Win32.BaselineGPO.ConflictResolution;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx
{
    /// <summary>
    /// Implements methods to handle ADMX profiles.
    /// </summary>
    public class AdmxProfileExecutor : IAdmxProfileExecutor
    {
        /// <summary>
        /// These are the keys read from the first payload dictionary of each profile.
        /// </summary>
        private const string InstallSettings = "InstallSettings";
        private const string RemoveSettings = "RemoveSettings";

        private readonly ILogger<AdmxProfileExecutor> logger;
        private readonly IPolicyConflictResolver policyConflictResolver;

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmxProfileExecutor"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="policyConflictResolver">The ADMX conflict resolver.</param>
        public AdmxProfileExecutor(
            ILogger<AdmxProfileExecutor> logger,
            IPolicyConflictResolver policyConflictResolver)
        {
            this.logger = logger;
            this.policyConflictResolver = policyConflictResolver;
        }

        /// <inheritdoc/>
        public async Task<Dictionary<Guid, ExecutionResult>> InstallAdmxProfilesAsync(IEnumerable<ProfilePayloadEntity> admxEntitiesPayloads)
        {
            // Shared between preparation and installation and keyed by ProfileUuid. A duplicate
            // UUID overwrites its earlier entry, so the last result written wins.
            var executionResults = new Dictionary<Guid, ExecutionResult>();

            // Parse failures are written into executionResults here and are left out of the
            // returned list, so they never reach the resolver.
            var admxProfilePayloads = this.PrepareAdmxProfilePayloads(admxEntitiesPayloads, executionResults);
            this.logger.LogDebug("Prepared {Count} ADMX profile payloads for installation.", admxProfilePayloads.Count);

            try
            {
                var installResults = await this.policyConflictResolver.InstallAdmxProfilesAsync(admxProfilePayloads)
                    .ConfigureAwait(false);
                foreach (var result in installResults)
                {
                    // Indexer assignment lets the resolver's result replace any entry already
                    // present for the same UUID.
                    executionResults[result.Key] = result.Value;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to install ADMX profiles.");

                // If the conflict resolver fails to process the entire collection of ADMX profiles at once,
                // then we need to manually mark all profiles as failed to process.
                foreach (var payload in admxProfilePayloads)
                {
                    this.logger.LogError(ex, "Failed to install ADMX profile for profileUuid {ProfileUuid}.", payload.ProfileUuid);

                    // A Failed entry is added only where no result exists yet, so entries already
                    // in the dictionary are kept.
                    if (!executionResults.ContainsKey(payload.ProfileUuid))
                    {
                        executionResults[payload.ProfileUuid] = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                    }
                }
            }

            return executionResults;
        }

        /// <inheritdoc/>
        public Task ReinstallAllAdmxProfilesAsync()
        {
            // Pass-through call; exceptions from the resolver reach the caller unchanged, as in
            // the two uninstall methods below.
            return this.policyConflictResolver.ReinstallAllAdmxProfilesAsync();
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> UninstallAdmxProfileAsync(string profileGroupId)
        {
            return this.policyConflictResolver.UninstallAdmxProfileAsync(profileGroupId);
        }

        /// <inheritdoc/>
        public Task<bool> UninstallAllAdmxProfilesAsync()
        {
            return this.policyConflictResolver.UninstallAllAdmxProfilesAsync();
        }

        /// <summary>
        /// Prepares the ADMX profile payloads for installation.
        /// </summary>
        /// <param name="admxEntitiesPayloads">The ADMX entities payloads.</param>
        /// <param name="executionResults">The execution results.</param>
        /// <returns>The list of ADMX profile payloads.</returns>
        private List<AdmxDduiProfileEntity> PrepareAdmxProfilePayloads(
            IEnumerable<ProfilePayloadEntity> admxEntitiesPayloads,
            Dictionary<Guid, ExecutionResult> executionResults)
        {
            var admxProfilePayloads = new List<AdmxDduiProfileEntity>();
            foreach (var profilePayload in admxEntitiesPayloads)
            {
                try
                {
                    // Only the first dictionary in PayloadList is used. Any exception while
                    // reading it or building the entry is caught below and marks only this profile
                    // as Failed.
                    var profileEntity = this.GetProfileEntityFromDictionary(profilePayload.PayloadList[0]);

                    // CreatedOn must be in the round-trip "o" format. A null or differently
                    // formatted value gives DateTime.MinValue instead of an error, and a parsed
                    // offset is converted to UTC.
                    admxProfilePayloads.Add(new AdmxDduiProfileEntity
                    {
                        Profile = profileEntity,
                        Name = profilePayload.Name,
                        ProfileExecutionContext = profilePayload.ProfileContext,
                        ProfileUuid = profilePayload.ProfileUuid,
                        UserId = "-1",
                        Uuid = profilePayload.ProfileUniqueKey,
                        Version = profilePayload.Version,
                        CreatedTime = DateTimeOffset.TryParseExact(
                            profilePayload.CreatedOn,
                            "o",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.RoundtripKind,
                            out var createdOn) ? createdOn.UtcDateTime : DateTime.MinValue,
                        ProfileTarget = profilePayload.ProfileTarget,
                    });
                }
                catch (Exception ex)
                {
                    this.logger.LogError(
                        ex,
                        "Failed to parse ADMX profile payload for profileUuid {ProfileUuid}.",
                        profilePayload.ProfileUuid);

                    executionResults[profilePayload.ProfileUuid] = new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Failed,
                    };
                }
            }

            return admxProfilePayloads;
        }

        /// <summary>
        /// Gets the profile entity from the dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>The <see cref="AdmxProfileEntity"/>.</returns>
        private AdmxProfileEntity GetProfileEntityFromDictionary(
            IDictionary<string, string> dictionary)
        {
            // AwCommandType is set before the dictionary is checked, so even a null dictionary
            // yields an entity with that field filled in.
            var admxProfile = new AdmxProfileEntity
            {
                AwCommandType = "com.lanvaren.winrt.admx",
            };

            if (dictionary != null)
            {
                // A missing InstallSettings or RemoveSettings key is logged as a warning and the
                // property stays unset. Parsing continues, so the profile is still passed on for
                // installation.
                if (dictionary.TryGetValue(InstallSettings, out var installSettings))
                {
                    admxProfile.InstallSettings = installSettings;
                }
                else
                {
                    this.logger.LogWarning("Failed to fetch ADMX InstallSettings.");
                }

                if (dictionary.TryGetValue(RemoveSettings, out var removeSettings))
                {
                    admxProfile.RemoveSettings = removeSettings;
                }
                else
                {
                    this.logger.LogWarning("Failed to fetch ADMX RemoveSettings.");
                }
            }

            return admxProfile;
        }
    }
}
