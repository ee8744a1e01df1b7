/*
 * Keeps offline domain join state as string values under HKLM\SOFTWARE\LANVAREN in the 64-bit
 * registry view and polls until the device reports joining a domain. Every registry method gets
 * the key through GetLanvaRenSubKey, which creates it if absent, and disposes it after use.
 * Configuration writes copy properties from a DesiredResource, storing missing ones as empty
 * strings; IsDomainJoinConfigIdentical later compares three of them with an incoming resource.
 * WaitForDeviceDomainJoinAsync records a LastDomainJoinPendingReboot agent setting when Netlogon's
 * JoinDomain key exists, and UpdateDomainJoinCompletionStatusAsync runs only while that setting
 * exists and deletes it once the join is reported complete.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Polly;
using Polly.Retry;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using VELVEREN.Win32.Utilities.RegistryManager;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.OfflineDomainJoin
{
    /// <summary>
    /// Helper class for Offline domain join.
    /// </summary>
    public class OfflineDomainJoinHelper : IOfflineDomainJoinHelper
    {
        /// <summary>
        /// All registry access goes through this, including opening the base key and opening or
        /// creating the subkey.
        /// </summary>
        private readonly IRegistryManager registryManager;
        /// <summary>
        /// Source of the EnableOfflineDomainJoin setting and holder of the
        /// LastDomainJoinPendingReboot marker.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<OfflineDomainJoinHelper> logger;
        /// <summary>
        /// Used only in the wait loop, to ask whether the device is joined to an on-premises
        /// domain.
        /// </summary>
        private readonly IDomainAccountHelper domainAccounthelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineDomainJoinHelper"/> class.
        /// </summary>
        /// <param name="registryManager"> Registry manager. </param>
        /// <param name="agentSettingBusiness"> Agent local db provider. </param>
        /// <param name="domainAccounthelper"> Domain account helper. </param>
        public OfflineDomainJoinHelper(IRegistryManager registryManager, IAgentSettingBusiness agentSettingBusiness, IDomainAccountHelper domainAccounthelper)
        : this(registryManager, agentSettingBusiness, domainAccounthelper, Log.CreateLogger<OfflineDomainJoinHelper>())
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineDomainJoinHelper"/> class.
        /// </summary>
        /// <param name="registryManager"> Registry manager. </param>
        /// <param name="agentSettingBusiness"> Agent Setting business instance. </param>
        /// <param name="domainAccounthelper"> Domain account helper. </param>
        /// <param name="logger"> Logger instance. </param>
        public OfflineDomainJoinHelper(
            IRegistryManager registryManager,
            IAgentSettingBusiness agentSettingBusiness,
            IDomainAccountHelper domainAccounthelper,
            ILogger<OfflineDomainJoinHelper> logger)
        {
            // No null checks here; a null dependency fails only when a method first uses it.
            this.registryManager = registryManager;
            this.agentSettingBusiness = agentSettingBusiness;
            this.domainAccounthelper = domainAccounthelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task SetOfflineDomainJoinStatusAsync()
        {
            // A missing setting leaves the registry untouched, so an OfflineDomainJoin value
            // written earlier stays in place.
            var enableOdjSetting = await this.agentSettingBusiness.GetSettingsAsync("EnableOfflineDomainJoin").ConfigureAwait(false);

            if (enableOdjSetting == null)
            {
                logger.LogDebug("Agent Setting: {EnableOfflineDomainJoin} Not found.", "EnableOfflineDomainJoin");
                return;
            }

            try
            {
                logger.LogDebug("Agent Setting: {EnableOfflineDomainJoin}, Value: {enableOdjSetting}", "EnableOfflineDomainJoin", enableOdjSetting.Value);
                using (var subkey = this.GetLanvaRenSubKey())
                {
                    this.registryManager.SetValue(subkey, "OfflineDomainJoin", enableOdjSetting.Value, RegistryValueKind.String);
                }
            }
            catch (Exception e)
            {
                // The failure is logged and swallowed, so callers cannot tell whether the value
                // was written.
                logger.LogError(e, "Unable to set Value: {enableOdjSetting} for Name: {LanvaRenSubKeyRegistryPath} under Registry Key: {OfflineDomainJoin}.", enableOdjSetting.Value, "SOFTWARE\\LANVAREN", "OfflineDomainJoin");
            }
        }

        /// <inheritdoc/> 
        public void InitializeDomainJoinConfigRegistryKey()
        {
            try
            {
                this.logger.LogDebug("Initializing HasDomainJoinConfiguration registry key.");
                using (var subkey = this.GetLanvaRenSubKey())
                {
                    // Writes "False" only when the value is absent, so a "True" already stored by
                    // CreateRegistryKeyForDomainJoinConfig survives a later call.
                    if (this.registryManager.GetValue(subkey, "HasDomainJoinConfiguration") is null)
                    {
                        this.registryManager.SetValue(subkey, "HasDomainJoinConfiguration", "False", RegistryValueKind.String);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here, unlike in the create and update methods,
                // which rethrow.
                this.logger.LogError(ex, "Exception occurred while initializing HasDomainJoinConfiguration registry key for offline domain join");
            }
        }

        /// <inheritdoc/>
        public string FetchRegistryKey(string key)
        {
            // There is no catch, so registry errors reach the caller, and a stored value that is
            // not a string makes the cast throw.
            using (var subkey = this.GetLanvaRenSubKey())
            {
                return (string)this.registryManager.GetValue(subkey, key);
            }
        }

        /// <inheritdoc/>
        public void CreateRegistryKeyForDomainJoinConfig(DesiredResource domainJoinConfig)
        {
            try
            {
                this.logger.LogDebug("Creating registry key for offline domain join config: {@DomainJoinConfig}.", domainJoinConfig);
                using (var subkey = this.GetLanvaRenSubKey())
                {
                    // Writing "True" here overwrites whatever SetOfflineDomainJoinStatusAsync
                    // copied from the agent setting.
                    this.registryManager.SetValue(subkey, "HasDomainJoinConfiguration", "True", RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "OfflineDomainJoin", "True", RegistryValueKind.String);
                    // Each absent property is stored as an empty string, which is also the value
                    // IsDomainJoinConfigIdical uses for an absent incoming property, so the two
                    // sides line up.
                    this.registryManager.SetValue(subkey, "DomainJoinConfigName", domainJoinConfig.Properties.TryGetValue("domain_join_config_name", out var domainJoinConfigName) ? domainJoinConfigName : string.Empty, RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "DomainJoinType", domainJoinConfig.Properties.TryGetValue("domain_join_type", out var domainJoinType) ? domainJoinType : string.Empty, RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "DomainName", domainJoinConfig.Properties.TryGetValue("domain_name", out var domainName) ? domainName : string.Empty, RegistryValueKind.String);
                    // WorkGroup is always cleared, whatever the resource contains.
                    this.registryManager.SetValue(subkey, "WorkGroup", string.Empty, RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "EnableAdminRights", domainJoinConfig.Properties.TryGetValue("enable_admin_rights", out var enableAdminRights) ? enableAdminRights : string.Empty, RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "LocalUsername", domainJoinConfig.Properties.TryGetValue("local_username", out var localUsername) ? localUsername : string.Empty, RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "MachineNameFormat", domainJoinConfig.Properties.TryGetValue("machine_name_format", out var machineNameFormat) ? machineNameFormat : string.Empty, RegistryValueKind.String);
                    this.registryManager.SetValue(subkey, "OrganizationUnit", domainJoinConfig.Properties.TryGetValue("organization_unit", out var organizationUnit) ? organizationUnit : string.Empty, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception while creating registry key for offline domain join config: {@DomainJoinConfig}.", domainJoinConfig);
                // Rethrown after logging; values already written before the failing call stay in
                // the registry.
                throw;
            }
        }

        /// <inheritdoc/>
        public void UpdateODJBlobGenerationRequestStatusRegistryKey(string blobGenerationRequestStatus)
        {
            try
            {
                this.logger.LogDebug("Initializing DomainJoinBlobGenerationRequestStatus registry key.");
                using (var subkey = this.GetLanvaRenSubKey())
                {
                    this.registryManager.SetValue(subkey, "DomainJoinBlobGenerationRequestStatus", blobGenerationRequestStatus, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while initializing DomainJoinBlobGenerationResponseStatus registry key for offline domain join");
                // Rethrown, so the caller decides how a failed status write is handled.
                throw;
            }
        }

        /// <inheritdoc/> 
        public bool IsDomainJoinConfigIdentical(DesiredResource domainJoinConfig)
        {
            // Declared outside the try so the values are still in scope for the comparison after
            // the key is disposed.
            string existingDomainName;
            string existingMachineNameFormat;
            string existingOrganizationUnit;
            try
            {
                using (var subkey = this.GetLanvaRenSubKey())
                {
                    // If the registry manager returns null for a missing value, comparing null
                    // with an incoming empty string is false, so a device with no stored config
                    // counts as different.
                    existingDomainName = (string)this.registryManager.GetValue(subkey, "DomainName");
                    existingMachineNameFormat = (string)this.registryManager.GetValue(subkey, "MachineNameFormat");
                    existingOrganizationUnit = (string)this.registryManager.GetValue(subkey, "OrganizationUnit");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception while fetching registry key for offline domain join config.");
                throw;
            }

            // Absent incoming properties default to empty strings, matching what
            // CreateRegistryKeyForDomainJoinConfig stores for them.
            var organizationUnit = domainJoinConfig.Properties.TryGetValue("organization_unit", out var incomingOrganizationUnit) ? incomingOrganizationUnit : string.Empty;
            var domainName = domainJoinConfig.Properties.TryGetValue("domain_name", out var incomingDomainName) ? incomingDomainName : string.Empty;
            var machineNameFormat = domainJoinConfig.Properties.TryGetValue("machine_name_format", out var incomingMachineNameFormat) ? incomingMachineNameFormat : string.Empty;

            // Only domain name, organization unit and machine name format are compared, ignoring
            // case, so "Corp.Example" and "corp.example" match; a change to join type, admin
            // rights or local username alone still counts as identical.
            var result = string.Equals(existingDomainName, domainName, StringComparison.InvariantCultureIgnoreCase) && string.Equals(existingOrganizationUnit, organizationUnit, StringComparison.InvariantCultureIgnoreCase) && string.Equals(existingMachineNameFormat, machineNameFormat, StringComparison.InvariantCultureIgnoreCase);
            this.logger.LogDebug(result ? "Device has received same domain join config resource." : "Device has received domain join config resource first time Or domain join config has been updated.");
            return result;
        }

        /// <summary>
        /// The base key is disposed on return, but the subkey it opened or created is returned to
        /// the caller, who owns and disposes it. It is opened writable because most callers set
        /// values.
        /// </summary>
        private RegistryKey GetLanvaRenSubKey()
        {
            using (var key = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                return this.registryManager.OpenSubKey(key, "SOFTWARE\\LANVAREN", true) ?? this.registryManager.CreateSubKey(key, "SOFTWARE\\LANVAREN");
            }
        }

        /// <summary>
        /// Waits until the device joins the domain by checking the on-premises domain join status
        /// and the Netlogon JoinDomain registry key.
        /// Uses Polly for retry and timeout handling.
        /// </summary>
        /// <param name="timeout">Maximum time to wait for domain join.</param>
        /// <param name="retryInterval">Interval between retry attempts.</param>
        /// <param name="cancellationToken">Cancellation token to stop the wait if needed.</param>
        /// <returns>Returns domain join status.</returns>
        public async Task<DomainJoinStatus> WaitForDeviceDomainJoinAsync(TimeSpan timeout = default, TimeSpan retryInterval = default, CancellationToken cancellationToken = default)
        {
            // When called without arguments, both timeout and retryInterval are TimeSpan.Zero.
            logger.LogInformation("Waiting for device domain join. Timeout: {Timeout} seconds",timeout.TotalSeconds);

            // The timeout is measured from here, before the first check runs.
            var startTime = DateTime.UtcNow;
            // Both policies take their delay from here, so once the elapsed time passes the
            // timeout, neither can schedule another attempt and the TimeoutException reaches the
            // catch below. Example: with a 5-minute timeout and a 30-second interval, checks
            // repeat about every 30 seconds until a delay is requested after 5 minutes. With both
            // values zero, the first Started result almost always throws at once, so the check
            // effectively runs a single time.
            Func<TimeSpan> calculateDelay = () =>
            {
                if (DateTime.UtcNow - startTime > timeout)
                {
                    throw new TimeoutException("Device did not join the domain within the allowed timeout.");
                }
                return retryInterval;
            };

            // Only Started is retried; Completed, CompletedPendingReboot and Error end the wait
            // immediately.
            var retryPolicy = Policy
                .HandleResult<DomainJoinStatus>(result => result == DomainJoinStatus.Started)
                .WaitAndRetryForeverAsync(_ => calculateDelay(), (_, _, delay) =>
                {
                    this.logger.LogWarning("Domain Join not yet complete. Retrying in {Delay}.", delay);
                });

            // The on-premises join check comes first, then the Netlogon JoinDomain key, and only
            // when neither applies does the result stay Started.
            async Task<DomainJoinStatus> GetCheckDomainJoinStatusAsync(CancellationToken ct)
            {
                try
                {
                    if (this.domainAccounthelper.TryGetOnPremAdJoinedStatus(out var isOnPremDomainJoined) && isOnPremDomainJoined)
                    {
                        logger.LogInformation("Device successfully joined to the domain.");
                        return DomainJoinStatus.Completed;
                    }

                    var domainJoinConfigRegistryKey = this.registryManager.CheckKeyExists("SYSTEM\\CurrentControlSet\\services\\Netlogon\\JoinDomain", RegistryView.Registry64);
                    logger.LogInformation("DomainJoin registry key exists: {DomainKeyExists}", domainJoinConfigRegistryKey);
                    if (domainJoinConfigRegistryKey)
                    {
                        // The marker is created only when absent, so repeated polls do not rewrite
                        // it.
                        if (await this.agentSettingBusiness.GetSettingsAsync("LastDomainJoinPendingReboot").ConfigureAwait(false) is null)
                        {
                            await this.agentSettingBusiness.SetSettingAsync("LastDomainJoinPendingReboot", true).ConfigureAwait(false);
                            logger.LogInformation("Domain Join blob is applied on device but pending reboot.");
                        }

                        // The blob has been applied but not finished, and this result is not
                        // retried, so the wait ends here.
                        return DomainJoinStatus.CompletedPendingReboot;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions become Error, which is not retried, so the outer policy mainly
                    // sees exceptions from the inner retry policy itself, such as the timeout.
                    logger.LogError(ex, "Exception Occurred");
                    return DomainJoinStatus.Error;
                }

                return DomainJoinStatus.Started;
            }

            // Retries on any exception, using the same elapsed-time rule as the inner policy.
            var fallbackPolicy = Policy
                .Handle<Exception>()
                .WaitAndRetryForeverAsync(_ => calculateDelay(), (ex, _, delay) =>
                {
                    this.logger.LogError(ex, "Exception occurred while checking domain join status. Retrying in {Delay}.", delay);
                })
                .AsAsyncPolicy<DomainJoinStatus>();

            // fallbackPolicy is the outer layer and wraps retryPolicy, so exceptions escaping the
            // result retries reach it.
            var policyWrap = Policy.WrapAsync(fallbackPolicy, retryPolicy);

            try
            {
                return await policyWrap.ExecuteAsync(GetCheckDomainJoinStatusAsync, cancellationToken).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                // This is the only path that yields TimeOut.
                this.logger.LogError(ex, "TimeoutException occurred");
                return DomainJoinStatus.TimeOut;
            }
            catch (Exception e)
            {
                // Any other exception that escapes both policies becomes Error rather than
                // propagating.
                this.logger.LogError(e, "Unexpected error occurred while checking domain join status.");
                return DomainJoinStatus.Error;
            }
        }

        /// <summary>
        /// Updates the domain join completion status by checking registry entries
        /// and updating the agent setting if required.
        /// </summary>
        public async Task UpdateDomainJoinCompletionStatusAsync()
        {
            try
            {
                // Without the marker, no earlier wait saw a pending reboot, so there is nothing to
                // confirm.
                var pendingDomainJoinReboot = await this.agentSettingBusiness.GetSettingsAsync("LastDomainJoinPendingReboot").ConfigureAwait(false);
                if (pendingDomainJoinReboot is null)
                {
                    return;
                }

                // Called with default arguments, so the check effectively runs once; a Started
                // result comes back as TimeOut rather than waiting.
                var status = await WaitForDeviceDomainJoinAsync().ConfigureAwait(false);
                this.logger.LogInformation("Domain join status is {domainJoinStatus}", status);

                // Only Completed deletes the marker; CompletedPendingReboot, TimeOut and Error
                // leave it in place, so the next call checks again.
                if (status == DomainJoinStatus.Completed)
                {
                    await this.agentSettingBusiness.DeleteAgentSettingAsync("LastDomainJoinPendingReboot").ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; a failed lookup or delete leaves the marker as it was.
                this.logger.LogError(ex, "Error occurred while updating domain join completion status.");
            }
        }
    }
}
