/*
 * Builds the list of installed configuration profiles for a user by merging two sources. The first
 * is the agent's own profile records, filtered by group type and name. The second is the subkeys
 * of the system's provisioning node cache in the registry, whose ExpectedValue is read as the
 * version. Profiles marked HubOnly are added only when the node cache holds the same UUID at the
 * same version. Node-cache entries not claimed by a HubOnly record get their names from the local
 * store. The result keeps one entry per UUID, the one with the highest numeric version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Unified.Profiles
{
    public class ProfileStatusReader : IProfileStatusReader
    {
        /// <summary>
        /// A local profile is dropped when any of its groups has one of these types.
        /// </summary>
        private static readonly string[] ExcludedProfiles =
        {
            "com.lanvaren.winrt.agent.settings",
            "com.lanvaren.shareddevice",
            "WinRT App Catalog Settings"
        };

        private readonly IProfilexProvider profilexProvider;
        private readonly IRegistryManager registryManager;
        private readonly IProfileGroupProvider profileGroupProvider;
        /// <summary>
        /// The logger is created from the static Log factory and not passed in through the
        /// constructor.
        /// </summary>
        private readonly ILogger<ProfileStatusReader> logger = Log.CreateLogger<ProfileStatusReader>();
        /// <summary>
        /// This is the name of the registry value whose data becomes each node-cache profile's
        /// Version.
        /// </summary>
        private const string ExpectedValue = "ExpectedValue";


        public ProfileStatusReader(
            IProfilexProvider profilexProvider,
            IRegistryManager registryManager,
            IProfileGroupProvider profileGroupProvider
        )
        {
            this.profilexProvider = profilexProvider;
            this.registryManager = registryManager;
            this.profileGroupProvider = profileGroupProvider;
        }

        public async Task<ICollection<DeviceStateProfileEntity>> GetProfilesAsync(string userSid,
            bool loadOnlyDeviceProfiles = false, bool loadOnlyHubTargetedProfiles = false)
        {
            logger.LogInformation(
                "GetProfilesAsync invoked: userSid={UserSid}, loadOnlyDeviceProfiles={LoadOnlyDeviceProfiles}, loadOnlyHubTargetedProfiles={LoadOnlyHubTargetedProfiles}",
                userSid, loadOnlyDeviceProfiles, loadOnlyHubTargetedProfiles);

            List<DeviceStateProfileEntity> profiles = new List<DeviceStateProfileEntity>();

            var profileList = await profilexProvider.SelectAllProfilexAsync(userSid, loadOnlyDeviceProfiles).ConfigureAwait(false);

            foreach (ProfilexModel profile in profileList)
            {
                var profileGroups = await profileGroupProvider.SelectProfileGroupsAsync(profile.CompositeKey).ConfigureAwait(false);
                // Groups are joined as "Name:Type" only for the log lines below; the exclusion
                // test uses the group objects themselves.
                var groups = profileGroups?.Select(pg => $"{pg.Name}:{pg.Type}").ToArray() ?? Array.Empty<string>();

                logger.LogDebug("Profile {ProfileName} ({ProfileUuid}) groupCount={GroupCount}",
                    profile.Name, profile.ProfileUuid, groups.Length);

                // The profile is excluded if any group type is on the excluded list, or if its
                // name matches one of the two names below, ignoring case.
                if (!(profileGroups?.All(pg => !ExcludedProfiles.Contains(pg.Type)) ?? true) ||
                    "com.lanvaren.winrt.registryoperation".Equals(profile.Name,
                        StringComparison.OrdinalIgnoreCase) ||
                    "WinRT App Catalog Settings".Equals(profile.Name, StringComparison.OrdinalIgnoreCase))
                {
                    logger.LogDebug("Excluding profile {ProfileName} ({ProfileUuid}). Groups={Groups}",
                        profile.Name, profile.ProfileUuid, groups);
                    continue;
                }

                // HubOnly profiles are skipped here and handled in the node-cache merge below,
                // where they also need a matching version.
                if (profile.ProfileTarget.HasValue && profile.ProfileTarget.Value == (int)ProfileTarget.HubOnly)
                {
                    continue;
                }

                // Records without a UUID are dropped, because the final grouping keys on the UUID.
                if (profile.ProfileUuid != null)
                {
                    profiles.Add(new DeviceStateProfileEntity
                    {
                        ProfileUdid = profile.UniqueId,
                        ProfileUuid = profile.ProfileUuid,
                        Version = profile.Version,
                        Name = profile.Name
                    });
                }
            }

            if (!loadOnlyHubTargetedProfiles)
            {
                // This is a deferred query, so it is run again and builds new entity objects each
                // time it is enumerated below.
                IEnumerable<DeviceStateProfileEntity> hybridProfiles = profileList
                    .Where(x => x.ProfileTarget.HasValue &&
                                x.ProfileTarget.Value == (int)ProfileTarget.HubOnly && x.ProfileUuid != null)
                    .Select(x => new DeviceStateProfileEntity
                             {
                                 ProfileUuid = x.ProfileUuid,
                                 Version = x.Version,
                                 ProfileUdid = x.UniqueId,
                                 Name = x.Name
                             });

                // ToList reads the registry once, so the filter, the name hydration and the
                // version match below all use the same objects.
                List<DeviceStateProfileEntity> dmProfiles = GetProfilesInNodeCache(userSid, loadOnlyDeviceProfiles).ToList();
                // The Where keeps node-cache entries whose UUID matches no HubOnly record. It
                // yields the list's own instances, so names set during hydration appear in the
                // entries added afterwards.
                var matchedDmProfile = dmProfiles.Where(x => hybridProfiles.All(hybrid => hybrid.ProfileUuid != x.ProfileUuid));

                await HydrateProfileWithNameAsync(userSid, matchedDmProfile).ConfigureAwait(false);
                
                profiles.AddRange(matchedDmProfile);

                //Also load profiles where target is specified in Hub and present in DM 
                //VELVEREN database aren't always up-to-date, hence needs to rely on DM as well.
                profiles.AddRange(hybridProfiles.Where(x => dmProfiles.Any(dm => dm.ProfileUuid == x.ProfileUuid && dm.Version == x.Version)));
            }

            // Duplicate UUIDs collapse to the highest parsed version, and a version that does not
            // parse counts as 0. For example, "5" wins over "7a". The sort is stable, so on a tie
            // the entry added first, the local record, is kept.
            return profiles.GroupBy(p => p.ProfileUuid).Select(g => g.OrderByDescending(p =>
            {
                int.TryParse(p.Version, out int profileVersion);
                return profileVersion;
            }).First()).ToList();
        }

        private IEnumerable<DeviceStateProfileEntity> GetProfilesInNodeCache(string userSid,
            bool loadOnlyDeviceProfiles = false)
        {
            // Each non-blank subkey name under the device node is taken as a profile UUID, and its
            // ExpectedValue is read as the version.
            IEnumerable<DeviceStateProfileEntity> devicePE = registryManager
                .GetLocalMachineSubKeyNames(
                    @"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\Device\LanvaRenMDM\Nodes",
                    RegistryView.Registry64).Where(x => !string.IsNullOrWhiteSpace(x)).Select(profileUuid => new DeviceStateProfileEntity
                {
                    ProfileUuid = profileUuid,
                    Version = registryManager
                        .GetLocalMachineSettingValueWith64Bit(
                            $@"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\Device\LanvaRenMDM\Nodes\{profileUuid}", ExpectedValue)
                }); ;

            // The per-user node is read only when the call is not limited to device profiles and a
            // user SID is given.
            if (!loadOnlyDeviceProfiles && !string.IsNullOrWhiteSpace(userSid))
            {
                IEnumerable<DeviceStateProfileEntity> userPE = registryManager
                    .GetLocalMachineSubKeyNames(
                        $@"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\{userSid}\LanvaRenMDM\Nodes",
                        RegistryView.Registry64).Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(profileUuid => new DeviceStateProfileEntity
                    {
                        ProfileUuid = profileUuid,
                        Version = registryManager
                            .GetLocalMachineSettingValueWith64Bit(
                                $@"SOFTWARE\Microsoft\Provisioning\NodeCache\CSP\{userSid}\LanvaRenMDM\Nodes\{profileUuid}", ExpectedValue)
                    });
                // Device and user entries are joined with Union. Any remaining duplicate UUIDs are
                // collapsed by the final grouping in GetProfilesAsync.
                return devicePE.Union(userPE);
            }
            logger.LogDebug("Found the {Profiles} in the node cache", devicePE);
            return devicePE;
        }

        private async Task HydrateProfileWithNameAsync(string userSid, IEnumerable<DeviceStateProfileEntity> profileEntities)
        {
            foreach (DeviceStateProfileEntity profileEntity in profileEntities)
            {
                // The entity's ProfileUuid is passed as the lookup key. When no local record is
                // found, the entity keeps a null Name.
                var pxModel = await profilexProvider.SelectProfileByUdidAsync(profileEntity.ProfileUuid, userSid);
                if (pxModel != null)
                {
                    // A null stored name is normalised to an empty string.
                    profileEntity.Name = string.IsNullOrEmpty(pxModel.Name)
                        ? string.Empty
                        : pxModel.Name;
                }
            }
        }
    }
}
