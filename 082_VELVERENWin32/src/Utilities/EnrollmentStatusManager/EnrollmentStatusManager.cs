/*
 * Keeps enrollment-related agent settings, namely agent behaviour, device UDID and host type, in
 * the LocalMachine registry under the EnrollmentStatus subkey, with the agent-settings database as
 * fallback and source. Reads try an in-memory cache, then the registry, then the database. A value
 * found in the database is copied back into the registry so that later reads stay local. Behaviour
 * updates write the registry first, then the cache, then the database. UpdateEnrollmentStatus
 * writes step, status, time and error values for diagnostics and clears the error and step values
 * when Status reads Completed.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.Utilities.EnrollmentStatusManager
{
    public class EnrollmentStatusManager : IEnrollmentStatusManager
    {
        /// <summary>
        /// Used both as the registry value name and as the database setting key for the agent
        /// behaviour.
        /// </summary>
        private const string AgentBehaviourRegistryKey = "AgentBehaviour";

        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly ILogger<EnrollmentStatusManager> logger;

        /// <summary>
        /// Cached values: Undefined, or a null or blank string, means the value has not been loaded
        /// yet.
        /// </summary>
        private AgentBehaviourType agentBehaviour;
        private string agentDeviceUdid;
        private AgentHostType agentHostType;

        public EnrollmentStatusManager(IRegistryManager registryManager,
                                       IAgentSettingBusiness agentSettingBusiness,
                                       IDmEnrollmentHandler dmEnrollmentHandler,
                                       ILogger<EnrollmentStatusManager> logger)
        {
            this.registryManager = registryManager;
            this.agentSettingBusiness = agentSettingBusiness;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Reading agent behaviour
        /// </summary>
        /// <returns>Returns the agent behaviour.</returns>
        public async Task<AgentBehaviourType> GetAgentBehaviourAsync()
        {
            // A cached value other than Undefined is returned without touching the registry or the
            // database.
            if (agentBehaviour != AgentBehaviourType.Undefined)
            {
                return agentBehaviour;
            }

            AgentBehaviourType behaviour = await ReadSettingFromRegistryOrDbAsync<AgentBehaviourType>(AgentBehaviourRegistryKey, AgentBehaviourRegistryKey).ConfigureAwait(false);
            agentBehaviour = behaviour;
            // Undefined is reported to callers as Oma, but the cache keeps Undefined, so the next
            // call reads storage again.
            return agentBehaviour == AgentBehaviourType.Undefined ? AgentBehaviourType.Oma : agentBehaviour;
        }

        /// <summary>
        /// Updating Agent Behaviour.
        /// </summary>
        /// <param name="agentBehaviour">AgentBehaviour.</param>
        public async Task UpdateAgentBehaviourAsync(AgentBehaviourType agentBehaviour)
        {
            try
            {
                // The registry is written first; on failure the method returns before touching the
                // cache or the database, so neither of them holds a value the registry lacks.
                using (var hklm = registryManager.OpenBaseKey(RegistryHive.LocalMachine))
                using (var regKey = registryManager.CreateSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus"))
                {
                    registryManager.SetValue(regKey, AgentBehaviourRegistryKey, agentBehaviour.ToString());
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to update AgentBehaviour {AgentBehaviour} in the registry; skipping in-memory cache and database update.", agentBehaviour);
                return;
            }

            this.agentBehaviour = agentBehaviour;

            // The database stores the enum's integer as invariant-culture text, while the registry
            // stores the enum's name.
            AgentSettingModel agentSetting = new AgentSettingModel
            {
                Key = AgentBehaviourRegistryKey,
                Value = ((int)agentBehaviour).ToString(CultureInfo.InvariantCulture)
            };

            // A database failure is only logged; the registry and the cache already hold the new
            // value at this point.
            if (!await agentSettingBusiness.SaveAgentSettingAsync(agentSetting).ConfigureAwait(false))
            {
                logger.LogError("Failed to persist AgentBehaviour {AgentBehaviour} to the database.", agentBehaviour);
            }
        }

        /// <summary>
        /// If the device is connected through DM but its agent behaviour is not OMA-DM,
        /// re-check DM enrollment and, if successful, update agent behaviour.
        /// </summary>
        public async Task RetryUpdateAgentBehaviourIfDmConnectedAsync()
        {
            try
            {
                // Because an unset behaviour is reported as Oma, a device with nothing stored also
                // exits at the check below.
                AgentBehaviourType currentBehaviour = await GetAgentBehaviourAsync().ConfigureAwait(false);
                if (currentBehaviour == AgentBehaviourType.Oma)
                {
                    return;
                }

                // Promotes the behaviour only when DM enrollment is present and the enrollment
                // GUID is not third-party managed.
                if (dmEnrollmentHandler.CheckDmEnrollment() && !dmEnrollmentHandler.IsDeviceThirdPartyManaged(dmEnrollmentHandler.GetEnrollmentGuid()))
                {
                    logger.LogInformation("Device is connected through DM but agent behaviour is not OMA-DM; retrying agent behaviour update.");
                    // Registry failures inside this update are caught and logged there, so they do
                    // not reach the catch below.
                    await UpdateAgentBehaviourAsync(AgentBehaviourType.Oma).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to reconcile agent behaviour with DM enrollment on startup.");
            }
        }

        /// <summary>
        /// Reading the Device UDID
        /// </summary>
        public async Task<string> GetAgentDeviceUdidAsync()
        {
            // A blank cached string counts as not loaded, so a failed read earlier is retried on
            // the next call.
            if (!string.IsNullOrWhiteSpace(agentDeviceUdid))
            {
                return agentDeviceUdid;
            }

            // The string overload returns an empty string on any failure, which leaves the cache
            // effectively empty.
            string udid = await ReadSettingFromRegistryOrDbAsync("HubDeviceClientId", "Udid").ConfigureAwait(false);
            agentDeviceUdid = udid;
            return agentDeviceUdid;
        }

        public async Task UpdateAgentDeviceUdidAsync()
        {
            // Copies the database Udid into the HubDeviceClientId registry value; a blank database
            // value leaves the registry unchanged.
            await WriteSettingToRegistryAsync("HubDeviceClientId", "Udid").ConfigureAwait(false);

            // Clearing the cache makes the next GetAgentDeviceUdidAsync read the refreshed
            // registry value.
            agentDeviceUdid = string.Empty;
        }

        /// <summary>
        /// Reading Agent Host Type
        /// </summary>
        public async Task<AgentHostType> GetAgentHostTypeAsync()
        {
            if (agentHostType != AgentHostType.Undefined)
            {
                return agentHostType;
            }

            // Unlike the behaviour read, the cache is assigned directly from storage, and this
            // await has no ConfigureAwait.
            agentHostType = await ReadSettingFromRegistryOrDbAsync<AgentHostType>("AgentHostType", "AgentHostType");
            // Undefined is reported as Compliance while the cache stays Undefined, so storage is
            // read again on the next call.
            return agentHostType == AgentHostType.Undefined ? AgentHostType.Compliance : agentHostType;
        }

        /// <summary>
        /// Updating the enrollment status for reporting through diagnostics
        /// </summary>
        /// <param name="step">Reg/Prov/UID</param>
        /// <param name="error">Error Code</param>
        /// <param name="status">Completed, Error, InProgress</param>
        public void UpdateEnrollmentStatus(int? step, string error, EnrollmentState status)
        {
            try
            {
                using var hklm = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
                // CreateSubKey opens the subkey and creates it if missing, so the status can be
                // written on a fresh machine.
                using var regKey = registryManager.CreateSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus");

                // A null step leaves any stored CurrentStep as it is.
                if (step != null)
                {
                    registryManager.SetValue(regKey, "CurrentStep", step);
                }

                registryManager.SetValue(regKey, "Status", status);

                registryManager.SetValue(regKey, "LastUpdatedTime", DateTime.UtcNow);

                if (!string.IsNullOrEmpty(error))
                {
                    registryManager.SetValue(regKey, "LastError", error);
                    // LastErrorCode is always written as 0 whenever an error text is given.
                    registryManager.SetValue(regKey, "LastErrorCode", 0);
                }

                // Reads back the Status just written. Any value other than one equal to the string
                // Completed returns here and keeps the error and step values. A Completed status,
                // or a missing one, goes on to clear the leftover error and step values.
                if (registryManager.GetValue(regKey, "Status") != null
                    && !registryManager.GetValue(regKey, "Status").Equals("Completed"))
                {
                    return;
                }

                if (registryManager.GetValue(regKey, "LastError") != null)
                {
                    registryManager.DeleteValue(regKey, "LastError", true);
                    registryManager.DeleteValue(regKey, "LastErrorCode", true);
                }

                if (registryManager.GetValue(regKey, "CurrentStep") != null)
                {
                    registryManager.DeleteValue(regKey, "CurrentStep", true);
                }
            }
            catch (Exception ex)
            {
                // Any registry failure is logged and not rethrown, so callers never see an
                // exception from a status update.
                logger.LogError(ex, "Failed to Update Enrollment Status.");
            }
        }

        /// <summary>
        /// Enum read with no catch of its own, so exceptions propagate to the Get methods. A
        /// registry value that is absent or converts to default(T) sends the read to the database.
        /// A non-default database result is then written back to the registry by its name.
        /// </summary>
        private async Task<T> ReadSettingFromRegistryOrDbAsync<T>(string registryKey, string dbKey) where T : struct, IConvertible
        {
            using var hklm = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
            using var regKey = registryManager.OpenSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus");

            string value = registryManager.GetValue<string>(regKey, registryKey, null);
            T result = value == null ? default : value.ToEnum<T>(true);

            if (result.Equals(default(T)))
            {
                // The database lookup uses a null default, and its converted result is compared
                // with default(T) again below.
                result = (await agentSettingBusiness.GetSettingAsync(dbKey, null).ConfigureAwait(false)).ToEnum<T>(true);
                if (!result.Equals(default(T)))
                {
                    // The write goes through a separate CreateSubKey handle rather than the handle
                    // opened by OpenSubKey.
                    using var regKeyWr = registryManager.CreateSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus");
                    registryManager.SetValue(regKeyWr, registryKey, result.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// String read that treats a blank registry value as missing and falls back to the
        /// database. Any exception is logged and turned into an empty string.
        /// </summary>
        private async Task<string> ReadSettingFromRegistryOrDbAsync(string registryKey, string dbKey)
        {
            try
            {
                using var hklm = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
                using var regKey = registryManager.OpenSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus");

                string value = registryManager.GetValue<string>(regKey, registryKey, null);
                if (string.IsNullOrWhiteSpace(value))
                {
                    value = await agentSettingBusiness.GetSettingAsync(dbKey, string.Empty).ConfigureAwait(false);
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Writes the database value back into the registry so later reads skip the
                        // database.
                        using var regKeyWr = registryManager.CreateSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus");
                        registryManager.SetValue(regKeyWr, registryKey, value);
                    }
                }

                return value;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to read setting from registry or database for key: {RegistryKey} / {DbKey}", registryKey, dbKey);
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies a database setting into the registry and logs any failure without rethrowing it.
        /// A blank database value writes nothing.
        /// </summary>
        private async Task WriteSettingToRegistryAsync(string registryKey, string dbKey)
        {
            try
            {
                string setting = await agentSettingBusiness.GetSettingAsync(dbKey, string.Empty).ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(setting))
                {
                    using var hklm = registryManager.OpenBaseKey(RegistryHive.LocalMachine);
                    using var regKey = registryManager.CreateSubKey(hklm, "SOFTWARE\\LANVAREN\\EnrollmentStatus");
                    registryManager.SetValue(regKey, registryKey, setting);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to write setting to registry for key: {RegistryKey} / {DbKey}", registryKey, dbKey);
            }
        }
    }
}
