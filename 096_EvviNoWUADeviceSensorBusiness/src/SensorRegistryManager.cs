namespace EvviNo.WUA.DeviceSensor.Business
{
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Microsoft.Win32;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Security.Principal;
    using EvviNo.WUA.DeviceSensor.Business.Interfaces;

    /// <summary>
    /// Per-user flags live as values named with the prefix plus the user SID under one shared
    /// Sensor key; for example, "AllSensorsUnassignedForUser-S-1-5-21-…".
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SensorRegistryManager : ISensorRegistryManager
    {
        /// <summary>
        /// Value name prefix per user SID; combined with this key is the true signal that no device + user sensors
        /// have been assigned for that user.
        /// </summary>
        private const string AllSensorsUnassignedForUserValueNamePrefix = "AllSensorsUnassignedForUser-";

        /// <summary>
        /// Registry manager for the shared Sensor registry key.
        /// </summary>
        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="SensorRegistryManager"/> class.
        /// </summary>
        /// <param name="registryManager">Registry manager for the shared Sensor registry key.</param>
        public SensorRegistryManager(IRegistryManager registryManager)
        {
            this.registryManager = registryManager;
        }

        /// <summary>
        /// Sets sensor unassigned registry key.
        /// </summary>
        public void SetSensorUnassignedRegistryKeyForUser(string userSid)
        {
            // Setting the flag creates the Sensor key if it is missing, so the first user to be
            // flagged also builds the key.
            var (registryKey, sensorUnassignKeyPath) = this.GetSensorSubKeyAndSensorUnassignKeyPath(userSid);

            using (registryKey)
            {
                this.registryManager.SetValue(registryKey, sensorUnassignKeyPath, true);
            }
        }

        /// <summary>
        /// Deletes sensor unassigned registry key.
        /// </summary>
        public void DeleteSensorUnassignedRegistryKeyForUser(string userSid)
        {
            // Unlike set, delete and get only open the key; when it is absent, a null key is
            // passed through to the registry manager.
            using RegistryKey registryKey = this.GetSensorSubKey();
            var sensorUnassignKeyPath = string.Format($"{AllSensorsUnassignedForUserValueNamePrefix}{userSid}");

            this.registryManager.DeleteValue(registryKey, sensorUnassignKeyPath);
        }

        /// <summary>
        /// Gets sensor unassigned registry key value for the respective user.
        /// </summary>
        /// <returns>Sensor unassigned registry key value for the respective user.</returns>
        public bool GetSensorUnassignedRegistryKeyForUser(string userSid)
        {
            using RegistryKey registryKey = this.GetSensorSubKey();
            var sensorUnassignKeyPath = string.Format($"{AllSensorsUnassignedForUserValueNamePrefix}{userSid}");

            // The flag is read as bool; how a missing value maps to a result depends on the
            // registry manager.
            return this.registryManager.GetValue<bool>(registryKey, sensorUnassignKeyPath);
        }

        /// <summary>
        /// Removes every stored value whose name begins with <see cref="AllSensorsUnassignedForUserValueNamePrefix"/>
        /// (covering every user profile we have tracked).
        /// </summary>
        public void DeleteAllSensorUnassignedRegistryKeys()
        {
            using RegistryKey baseKey = this.registryManager.OpenBaseKey();
            using RegistryKey? sensorKey = this.registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Sensor", true);

            // With no Sensor key, no flags can exist, so there is nothing to delete.
            if (sensorKey == null)
            {
                return;
            }

            // ToList takes a snapshot of the names before deleting, so removing values does not
            // alter the sequence being iterated. Matching ignores case, like registry value names.
            foreach (var name in this.registryManager
                .GetValueNames(sensorKey)
                .Where(name => name.StartsWith(AllSensorsUnassignedForUserValueNamePrefix, StringComparison.OrdinalIgnoreCase))
                .ToList())
            {
                this.registryManager.DeleteValue(sensorKey, name);
            }
        }

        /// <summary>
        /// Uses the create-if-missing path; reserve it for writes.
        /// </summary>
        private (RegistryKey RegistryKey, string SensorUnassignKeyPath) GetSensorSubKeyAndSensorUnassignKeyPath(string userSid)
        {
            RegistryKey? sensorSubKey = this.GetOrCreateSensorSubKey();
            var sensorUnassignKeyPath = string.Format($"{AllSensorsUnassignedForUserValueNamePrefix}{userSid}");
            return (sensorSubKey, sensorUnassignKeyPath);
        }

        private RegistryKey GetOrCreateSensorSubKey()
        {
            // The base key opened here is disposed on return; the caller owns the returned subkey.
            using RegistryKey baseKey = this.registryManager.OpenBaseKey();
            // Opening comes first so that an existing key is reused, and creation happens only
            // when it is absent.
            return this.registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Sensor", true) ?? this.registryManager.CreateSubKey(baseKey, "SOFTWARE\\LANVAREN\\Sensor");
        }

        private RegistryKey GetSensorSubKey()
        {
            using RegistryKey baseKey = this.registryManager.OpenBaseKey();
           
            // Returns null when the key does not exist.
            return this.registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Sensor", true);
        }
    }
}
