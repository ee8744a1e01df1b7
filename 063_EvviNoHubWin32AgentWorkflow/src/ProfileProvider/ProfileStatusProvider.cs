/*
 * Answers whether a profile is present, either as an agent record fetched through
 * IProfilexBusiness or as a device-management payload under the provisioning node cache in HKLM.
 * Payload checks read ExpectedValue from the device node path first and fall back to the given
 * user SID's path; there the version is compared as a number, while the agent record must match
 * the version string exactly. GetTargetTypeBasedOnProfileStatusAsync combines the two any-version
 * checks to classify each profile UUID.
 */
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public class ProfileStatusProvider : IProfileStatusProvider
    {
        private readonly IProfilexBusiness profilexBusiness;
        private readonly IRegistryManager registryManager;

        public ProfileStatusProvider(IRegistryManager registryManager, IProfilexBusiness profilexBusiness)
        {
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(profilexBusiness, nameof(profilexBusiness));
            this.profilexBusiness = profilexBusiness;
            this.registryManager = registryManager;
        }

        /// <summary>
        /// A blank version or UUID gives false before any lookup is made.
        /// </summary>
        public async Task<bool> IsProfileInstalledAsync(string profileUuid, string version, ProfileTargetType targetType, string userSid)
        {
            if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(profileUuid))
            {
                return false;
            }
            switch (targetType)
            {
                case ProfileTargetType.Agent:
                    {
                        // An agent match needs a record with a non-blank Version equal to version
                        // (ordinal comparison, so "3" and "03" differ) and a UUID equal to
                        // profileUuid ignoring case.
                        var profile = await this.profilexBusiness.SelectProfilexByUuidAsync(profileUuid, userSid).ConfigureAwait(false);
                        if (profile != null
                            && !string.IsNullOrWhiteSpace(profile.Version)
                            && !string.IsNullOrWhiteSpace(profile.ProfileUuid)
                            && profile.Version == version
                            && string.Equals(profile.ProfileUuid, profileUuid, StringComparison.OrdinalIgnoreCase)
                            )
                        {
                            return true;
                        }
                        break;
                    }
                case ProfileTargetType.NativeClient:
                    {
                        // Checks the registry only; the comparison there is numeric, so an
                        // installed "4" satisfies an expected "3".
                        return await IsDMPayloadInstalledAsync(profileUuid, version, userSid).ConfigureAwait(false);
                    }
                // Both, and any other value such as None, need the agent record and the registry
                // payload to match. Both lookups always run before the result is decided.
                case ProfileTargetType.Both:
                default:
                    {
                        var profile = await this.profilexBusiness.SelectProfilexByUuidAsync(profileUuid, userSid).ConfigureAwait(false);
                        var dmPayloadInstalled = await IsDMPayloadInstalledAsync(profileUuid, version, userSid).ConfigureAwait(false);
                        if (dmPayloadInstalled
                            && profile != null
                            && !string.IsNullOrWhiteSpace(profile.Version)
                            && !string.IsNullOrWhiteSpace(profile.ProfileUuid)
                            && profile.Version == version
                            && string.Equals(profile.ProfileUuid, profileUuid, StringComparison.OrdinalIgnoreCase)
                            )
                        {
                            return true;
                        }
                        break;
                    }
            }

            return false;
        }

        /// <summary>
        /// Checks only that a node key exists, not its version. The device path is tried first, and
        /// the user path only when userSid is not blank. Guid.ToString gives the lowercase
        /// hyphenated form used in the path, and Guid.Empty answers false.
        /// </summary>
        public Task<bool> IsAnyVersionOfDMPayloadInstalledAsync(Guid profileUuid, string userSid)
        {
            if (profileUuid == Guid.Empty)
            {
                return Task.FromResult(false);
            }
            return Task.FromResult(
                this.registryManager.CheckKeyExists($"SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes\\{profileUuid.ToString()}", RegistryView.Registry64) ||
                (!string.IsNullOrWhiteSpace(userSid) && this.registryManager.CheckKeyExists($"SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{userSid}\\LanvaRenMDM\\Nodes\\{profileUuid.ToString()}", RegistryView.Registry64)));
        }

        public async Task<bool> IsDMPayloadInstalledAsync(string profileUuid, string version, string userSid)
        {
            bool isDeviceProfileInstalled = IsDevicePayloadInstalled(profileUuid, version);
            if (!isDeviceProfileInstalled)
            {
                isDeviceProfileInstalled = await this.IsUserPayloadInstalledAsync(profileUuid, version, userSid).ConfigureAwait(false);
            }
            return isDeviceProfileInstalled;
        }

        /// <summary>
        /// Each later test overrides the earlier one. Agent alone gives Agent, registry alone gives
        /// NativeClient, both give Both, and neither gives None. UUIDs are checked one after
        /// another, and the output keeps the input order.
        /// </summary>
        public async Task<List<Tuple<ProfileTargetType, Guid>>> GetTargetTypeBasedOnProfileStatusAsync(IEnumerable<Guid> profileUuids, string userSid)
        {
            List<Tuple<ProfileTargetType, Guid>> profileTargetTypeList = new List<Tuple<ProfileTargetType, Guid>>();
            foreach (Guid uuid in profileUuids)
            {
                var isAgentPayloadPresent = await IsAnyVersionOfAgentPayloadInstalledAsync(uuid, userSid).ConfigureAwait(false);
                var isDMPayloadPresent = await IsAnyVersionOfDMPayloadInstalledAsync(uuid, userSid).ConfigureAwait(false);
                var isBothPresent = isAgentPayloadPresent && isDMPayloadPresent;

                var targetType = ProfileTargetType.None;
                if (isAgentPayloadPresent)
                {
                    targetType = ProfileTargetType.Agent;
                }
                if (isDMPayloadPresent)
                {
                    targetType = ProfileTargetType.NativeClient;
                }
                if (isBothPresent)
                {
                    targetType = ProfileTargetType.Both;
                }

                profileTargetTypeList.Add(new Tuple<ProfileTargetType, Guid>(
                    targetType, uuid));
            }

            return profileTargetTypeList;
        }

        /// <summary>
        /// Any record returned for the UUID counts, whatever its version.
        /// </summary>
        private async Task<bool> IsAnyVersionOfAgentPayloadInstalledAsync(Guid profileUuid, string userSid)
        {
            return (await this.profilexBusiness.SelectProfilexByUuidAsync(profileUuid.ToString(), userSid).ConfigureAwait(false)) != null;
        }

        private bool IsDevicePayloadInstalled(string profileUuid, string version)
        {
            string installedProfileVersion = this.registryManager.GetLocalMachineSettingValueWith64Bit(
                            $"SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\Device\\LanvaRenMDM\\Nodes\\{profileUuid}",
                            "ExpectedValue");

            return CompareProfileVersions(installedProfileVersion, version);
        }

        /// <summary>
        /// The work is synchronous and wrapped in a completed task; a blank SID means there is no
        /// user path to read.
        /// </summary>
        private Task<bool> IsUserPayloadInstalledAsync(string profileUuid, string version, string userSid)
        {
            if (string.IsNullOrWhiteSpace(userSid))
            {
                return Task.FromResult(false);
            }
            var installedProfileVersion = this.registryManager.GetLocalMachineSettingValueWith64Bit(
                            $"SOFTWARE\\Microsoft\\Provisioning\\NodeCache\\CSP\\{userSid}\\LanvaRenMDM\\Nodes\\{profileUuid}",
                            "ExpectedValue");

            return Task.FromResult(CompareProfileVersions(installedProfileVersion, version));
        }

        /// <summary>
        /// Uses the same rule as in ProfileStatusMonitor: the installed value must parse to a
        /// positive integer not below the expected one. For example, "5" against "5" is true, while
        /// "0" or a blank value is false.
        /// </summary>
        private bool CompareProfileVersions(string installedProfileVersion, string expectedProfileVersion)
        {
            if (string.IsNullOrWhiteSpace(installedProfileVersion))
            {
                return false;
            }
            int.TryParse(installedProfileVersion, out int installedVersion);
            int.TryParse(expectedProfileVersion, out int expectedVersion);
            return installedVersion > 0 && !(installedVersion < expectedVersion);
        }
    }
}
