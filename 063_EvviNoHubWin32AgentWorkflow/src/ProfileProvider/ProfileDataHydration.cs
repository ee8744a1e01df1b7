/*
 * Fills in a missing CreatedOn on stored profiles, and on their profile groups, using creation
 * times carried by incoming profile resources. It loads the user's profiles that have no CreatedOn
 * and indexes the resources by unique key. For each profile it then looks up the time, checks that
 * it parses as a round-trip timestamp, and saves the profile. After that it saves the profile's
 * groups that also lack CreatedOn. Errors are logged and not rethrown, so the caller never sees a
 * failure.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;

/// <summary>
/// Provides functionality for rehydrating profiles with their created date.
/// </summary>
public class ProfileDataHydration : IProfileDataHydration
{
    /// <summary>
    /// Property keys read from each resource's Properties: the creation timestamp string and the
    /// key that is matched against a profile's UniqueId.
    /// </summary>
    private const string ResourceCreatedAt = "resource_created_at";
    private const string ResourceUniqueKey = "resource_unique_key";
    private readonly ILogger<ProfileDataHydration> logger;
    private readonly IProfilexBusiness profilexBusiness;
    private readonly IProfileGroupBusiness profileGroupBusiness;

    /// <summary>
    /// Maps each profile resource that has a non-empty unique key to its created-at string, or to
    /// an empty string when it has none. Keys ignore case, so two resources whose keys differ only
    /// in case make ToDictionary throw. That exception reaches the caller's catch and stops the
    /// whole run.
    /// </summary>
    private static Dictionary<string, string> GetCreatedTimeFromProfile(IEnumerable<Resource> resources)
    {
        return resources
                .Where(r => r.Type == ResourceType.PROFILES &&
                            r.Properties.TryGetValue(ResourceUniqueKey, out var uniqueKey) &&
                            !string.IsNullOrEmpty(uniqueKey))
                .ToDictionary(
                    r => r.Properties[ResourceUniqueKey],
                    r => r.Properties.TryGetValue(ResourceCreatedAt, out var createdAt) ? createdAt : string.Empty,
                    StringComparer.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ProfileDataHydration"/> class.
    /// </summary>
    /// <param name="logger">Logger instance for diagnostics.</param>
    /// <param name="profilexBusiness">Provider for profile business.</param>
    /// <param name="profileGroupBusiness">Provider for profile group business.</param>
    public ProfileDataHydration(ILogger<ProfileDataHydration> logger, IProfilexBusiness profilexBusiness, IProfileGroupBusiness profileGroupBusiness)
    {
        this.logger = logger;
        this.profilexBusiness = profilexBusiness;
        this.profileGroupBusiness = profileGroupBusiness;
    }

    /// <inheritdoc/>
    public async Task RehydrateProfilesWithCreatedTimeAsync(IEnumerable<Resource> resources, string userSid)
    {
        try
        {
            // The Where is deferred. Its filter runs again over the fetched profiles each time the
            // sequence is enumerated, both at Any and in the loop.
            var profilesWithMissingCreatedOn = (await this.profilexBusiness.SelectAllProfilexAsync(userSid).ConfigureAwait(false))
                                              .Where(p => string.IsNullOrEmpty(p.CreatedOn));

            if (!profilesWithMissingCreatedOn.Any())
            {
                this.logger.LogInformation("No profiles with missing CreatedOn found for userSid: {UserSid}. Skipping rehydration.", userSid);
                return;
            }

            // This check needs only one profile resource with a created-at property. Resources
            // without one still enter the map with an empty string, which then fails parsing
            // below.
            if (resources == null || !resources.Any(r => r.Type == ResourceType.PROFILES && r.Properties.ContainsKey(ResourceCreatedAt)))
            {
                this.logger.LogWarning("No valid Profile resources with 'resource_created_at' property provided for profile rehydration.");
                return;
            }

            var createdTimeMap = GetCreatedTimeFromProfile(resources);

            foreach (var existingProfile in profilesWithMissingCreatedOn)
            {
                // UniqueId is looked up case-insensitively, because the map was built with
                // InvariantCultureIgnoreCase.
                if (!createdTimeMap.TryGetValue(existingProfile.UniqueId, out var createdTime))
                {
                    this.logger.LogWarning(
                        "Created time not found for profile: {ProfileName}, UUID: {ProfileUuid}, UserSid: {UserSid}. Skipping rehydration.",
                        existingProfile.Name,
                        existingProfile.ProfileUuid,
                        userSid);
                    continue;
                }

                // Only the round-trip "o" pattern is accepted, with fractional seconds and an
                // offset. An empty string fails here, and a parsed year of 1 is rejected as a
                // default value.
                if (!DateTimeOffset.TryParseExact(createdTime, "o", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedTime) || parsedTime.Year == 1)
                {
                    this.logger.LogWarning(
                        "Invalid created time format or value for profile: {ProfileName}, UUID: {ProfileUuid}, CreatedTime: {CreatedTime}, UserSid: {UserSid}. Skipping rehydration.",
                        existingProfile.Name,
                        existingProfile.ProfileUuid,
                        createdTime,
                        userSid);
                    continue;
                }

                // The original string is stored as received, not the reformatted parsed value.
                existingProfile.CreatedOn = createdTime;

                this.logger.LogInformation(
                    "Rehydrating profile with Name: {ProfileName}, UUID: {ProfileUuid}, CreatedTime: {CreatedTime}, UserSid: {UserSid}.",
                    existingProfile.Name,
                    existingProfile.ProfileUuid,
                    createdTime,
                    userSid);

                // The profile is saved before its groups. A failure while saving a group leaves
                // the profile saved and skips every remaining profile.
                await this.profilexBusiness.SaveProfilexBusinessAsync(existingProfile).ConfigureAwait(false);

                ProfileGroupModel[] profileGroupModels = await this.profileGroupBusiness.SelectProfileGroupsAsync(existingProfile.CompositeKey)
                                                            .ConfigureAwait(false);
                // Groups that already have a CreatedOn keep it. Only empty ones take the profile's
                // time.
                foreach (var existingProfileGroup in profileGroupModels.Where(p => string.IsNullOrEmpty(p.CreatedOn)))
                {
                    existingProfileGroup.CreatedOn = createdTime;

                    this.logger.LogInformation(
                        "Rehydrating profileGroup with Name: {ProfileGroupName}, UUID: {ProfileId}, CreatedTime: {CreatedTime}, UserSid: {UserSid}.",
                        existingProfileGroup.Name,
                        existingProfileGroup.ProfileId,
                        createdTime,
                        userSid);
                    await this.profileGroupBusiness.SaveProfileGroupBusinessAsync(existingProfileGroup).ConfigureAwait(false);
                }
            }
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "An error occurred while rehydrating profiles with created time.");
        }
    }
}
