/*
 * Keeps the rollout status of each profile as string values under one HKLM key; each value name is
 * the profile GUID and each value's data is "Version|Status". Save writes or overwrites one value
 * per profile, Delete removes the listed profiles, and Load parses every value under the key back
 * into models. All three go through GetProfileRegistryKey, which creates the key on first use, so
 * none of them needs the key to exist beforehand.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
 
namespace VELVEREN.Win32.Utilities.RegistryManager
{
    public class ProfileStatusRegistryManager : IProfileStatusRegistryManager
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<ProfileStatusRegistryManager> logger;
 
        public ProfileStatusRegistryManager(IRegistryManager registryManager, ILogger<ProfileStatusRegistryManager> logger)
        {
            this.logger = logger;
            this.registryManager = registryManager;
        }
 
        public void SaveProfileStatusInRegistry(List<ProfileStatusModel> profileStatuses)
        {
            using (var profileRegistry = this.GetProfileRegistryKey())
            foreach (var profileStatus in profileStatuses)
            {
                // The data is stored as "Version|Status", for example version "3" and status
                // "Installed" become "3|Installed". Load splits on the first '|', so a Version
                // that contains '|' will not read back correctly.
                string[] registryValue = { profileStatus.Version, profileStatus.Status };
                // Guid.ToString() gives the hyphenated lowercase form, which Guid.Parse in Load
                // accepts; saving a profile that already exists overwrites its value.
                this.registryManager.SetValue(profileRegistry, profileStatus.ProfileUuid.ToString(), string.Join("|", registryValue));
            }
        }
 
        public void DeleteProfileStatusesFromRegistry(List<Guid> profileUuids)
        {
            using (var profileRegistry = this.GetProfileRegistryKey())
            foreach (var profileUuid in profileUuids)
            {
                // Only values that exist are passed to DeleteValue, so GUIDs that are not stored
                // are skipped quietly.
                if (this.registryManager.GetValue(profileRegistry, profileUuid.ToString()) != null)
                {
                    this.registryManager.DeleteValue(profileRegistry, profileUuid.ToString(), throwOnMissingSubKey: true);
                }
            }
        }
 
        public List<ProfileStatusModel> LoadAllStatusesFromRegistry()
        {
            List<ProfileStatusModel> statuses = new List<ProfileStatusModel>();
            using (var profileRegistry = this.GetProfileRegistryKey())
            {
                // Every value under the key is read as a status. A name that is not a GUID makes
                // Guid.Parse throw, and data without '|' leaves statusValues[1] out of range; nothing
                // here catches either, so the whole load fails.
                var valueNames = this.registryManager.GetValueNames(profileRegistry);
                foreach (var name in valueNames)
                {
                    var statusValues = this.registryManager.GetValue(profileRegistry, name).ToString().Split('|');
                    var profileStatus = new ProfileStatusModel
                    {
                        ProfileUuid = Guid.Parse(name),
                        Version = statusValues[0],
                        Status = statusValues[1]
                    };
                    statuses.Add(profileStatus);
                }
            }

            return statuses;
        }
 
        /// <summary>
        /// Opens the key writable in the view that matches the OS bitness and creates it if it is
        /// missing; the same key serves reads, writes and deletes.
        /// </summary>
        private RegistryKey GetProfileRegistryKey()
        {
            var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using (var baseKey = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                return this.registryManager.OpenSubKey(baseKey, @"SOFTWARE\LANVAREN\SelectiveProfileStatus", true) ??
                       this.registryManager.CreateSubKey(baseKey, @"SOFTWARE\LANVAREN\SelectiveProfileStatus");
            }
        }
    }
}
