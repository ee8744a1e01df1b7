/*
 * Resolves the device's identifiers and HMAC key and caches them in this instance's fields, and
 * answers fixed platform and command-queue questions for the agent. The UDID lookup checks the
 * in-memory cache, then the agent settings store, then the registry, and finally generates a new
 * value. The UUID and HMAC key are read from the settings store until a usable value is cached. A
 * forced management check-in runs the system DeviceEnroller tool, but only when the enrollment
 * status manager reports standalone behaviour. None of the fields are synchronized, so concurrent
 * callers can each run a lookup and overwrite the cache.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UDID;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Business;
using Core.Model;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Unified.Handlers
{
    public class UnifiedHandler : IUnifiedHandler
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IAWDeviceID awDeviceId;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IEnrollmentStatusManager enrollmentStatusManager;
        private readonly IHelper helper;
        private readonly ILogger<UnifiedHandler> logger;
        private readonly IProcessWrapper processWrapper;
        /// <summary>
        /// Null or empty means no UDID is cached, so the next FetchDeviceUdidAsync call runs the
        /// full lookup chain again.
        /// </summary>
        private string deviceUdid;
        /// <summary>
        /// An empty string means no key is cached, so FetchHMacKeyAsync goes back to the settings
        /// store.
        /// </summary>
        private string hmacToken = string.Empty;
        /// <summary>
        /// Holds the empty-GUID sentinel until a stored UUID is loaded, so a missing setting is
        /// looked up again on every call.
        /// </summary>
        private string uuid = Constants.EmptyGuidString;

        public UnifiedHandler(
            IHelper helper,
            IProcessWrapper processWrapper,
            IEnrollmentStatusManager enrollmentStatusManager,
            IDmEnrollmentHandler dmEnrollmentHandler,
            IAgentSettingBusiness agentSettingBusiness,
            IAWDeviceID awDeviceId,
            ILogger<UnifiedHandler> logger)
        {
            this.helper = helper;
            this.processWrapper = processWrapper;
            this.enrollmentStatusManager = enrollmentStatusManager;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.awDeviceId = awDeviceId;
            this.logger = logger;
        }

        /// <summary>
        /// Clears only the in-memory copy; the stored "Udid" setting stays, so the next fetch
        /// normally gets the same value back from the store.
        /// </summary>
        public void InvalidateCachedDeviceUDID()
        {
            this.deviceUdid = null;
        }

        /// <summary>
        /// Replaces the cached key until the next call. Passing an empty string clears it, so the
        /// next FetchHMacKeyAsync reads the store again.
        /// </summary>
        public void CacheHmacToken(string hmacToken)
        {
            this.logger.LogDebug("CacheHmacToken");
            this.hmacToken = hmacToken;
        }

        /// <summary>
        /// Tries the sources in a fixed order and stops at the first non-empty value. The cache is
        /// checked first, then the "Udid" setting, then the registry, then the generator. A
        /// registry value is cached and also saved to the store. A generated value is only cached
        /// in memory, so after a restart with nothing in the store or registry, a new one is
        /// generated.
        /// </summary>
        public async Task<string> FetchDeviceUdidAsync()
        {
            var isTempUDID = false;
            if (!string.IsNullOrEmpty(this.deviceUdid))
            {
                return this.deviceUdid;
            }

            var udid = await this.agentSettingBusiness.GetSettingAsync("Udid", null);

            if (!string.IsNullOrEmpty(udid))
            {
                this.logger.LogInformation("Found existing udid in the db: {udid}.", udid);
                this.deviceUdid = udid;
                return udid;
            }

            // Reached only when the store has no UDID. A registry hit here is written back to the
            // store below, so later runs stop at the store lookup.
            udid = this.dmEnrollmentHandler.GetUdidFromRegistry();
            if (!string.IsNullOrEmpty(udid))
            {
                this.logger.LogInformation("Found existing udid in registry: {udid}.", udid);
            }
            else
            {
                // Flagged as temporary so the persistence step below skips it;
                // ReconcileDeviceUdidAsync can later replace it with a registry value.
                udid = await this.awDeviceId.GetUdidAsync(false).ConfigureAwait(false);
                isTempUDID = true;
                this.logger.LogInformation("Generating new UDID for the device: {udid}.", udid);
            }

            // If the generator also returns empty, nothing is cached and the empty value is
            // returned, so the next call tries every source again.
            if (!string.IsNullOrEmpty(udid))
            {
                this.deviceUdid = udid;
                if (!isTempUDID)
                {
                    this.logger.LogInformation("Updated udid value in db: {udid}.", udid);
                    await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                    {
                        Key = "Udid",
                        Value = udid
                    }).ConfigureAwait(false);
                }
            }
            return udid;
        }

        public async Task<string> FetchDeviceUuidAsync()
        {
            // Only the sentinel triggers a store read. After a real value is loaded, later calls
            // return the cached value without touching the store.
            if (this.uuid.Equals(Constants.EmptyGuidString))
            {
                var loadedSetting = await this.agentSettingBusiness.GetSettingsAsync("DeviceUuid");
                this.uuid = loadedSetting == null ? Constants.EmptyGuidString : loadedSetting.Value;
            }

            this.logger.LogDebug("FetchDeviceUuidAsync = {uuid}", this.uuid);
            return this.uuid;
        }

        public async Task<string> FetchHMacKeyAsync()
        {
            if (!string.IsNullOrEmpty(this.hmacToken))
            {
                return this.hmacToken;
            }

            // Reached only while no key is cached. A missing setting leaves the field empty, so
            // each call re-reads the store until a key appears.
            var loadedSetting = await this.agentSettingBusiness.GetSettingsAsync("ApaHMacAuthenticationToken").ConfigureAwait(false);
            this.hmacToken = loadedSetting == null ? string.Empty : loadedSetting.Value;

            if (string.IsNullOrEmpty(this.hmacToken))
            {
                this.logger.LogWarning("Device HmacKey is null");
            }
            else
            {
                this.logger.LogDebug("Found HMAC");
            }

            return this.hmacToken;
        }

        /// <summary>
        /// Never throws. Errors from the behaviour lookup are caught by the outer handler, and
        /// errors from launching the tool are caught by the inner one; both are only logged.
        /// </summary>
        public async Task ForceDmCheckInAsync()
        {
            try
            {
                var agentBehaviour = await this.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                if (agentBehaviour == AgentBehaviourType.WpStandalone)
                {
                    try
                    {
                        // Sysnative is the alias a 32-bit process on 64-bit Windows uses to reach
                        // the real System32. The alias path is tried first, and System32 is used
                        // when it does not exist.
                        var deviceEnrollerDefaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Sysnative\\DeviceEnroller.exe");
                        var deviceEnrollerX64Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "System32\\DeviceEnroller.exe");

                        var deviceEnrollerExeFile = File.Exists(deviceEnrollerDefaultPath) ? deviceEnrollerDefaultPath : deviceEnrollerX64Path;
                        var enrollmentGuid = this.helper.GetOmadmEnrollmentGuid();

                        this.logger.LogInformation(
                            "Attempting to Force DM check in using the current enrollment GUID '{enrollmentGuid}' with: {deviceEnrollerExe}",
                            enrollmentGuid, deviceEnrollerExeFile);

                        // Checked again because the System32 fallback is chosen without an
                        // existence check.
                        if (File.Exists(deviceEnrollerExeFile))
                        {
                            var startInfo = new ProcessStartInfo
                            {
                                FileName = deviceEnrollerExeFile,
                                Arguments = $"/o \"{enrollmentGuid}\" /c"
                            };

                            // The wait timeout is passed as 60000. The exit code is not examined,
                            // so the success log below means only that StartProcessAsync returned
                            // without throwing.
                            await this.processWrapper.StartProcessAsync(new ProcessStartInformation
                            {
                                ProcessStartInfo = startInfo,
                                WaitforExitTimeOut = 60000
                            }).ConfigureAwait(false);

                            this.logger.LogInformation("Force CheckIn successful.");
                        }
                        else
                        {
                            this.logger.LogWarning("Device Enroller exe not existing");
                        }
                    }
                    catch (Exception exception)
                    {
                        this.logger.LogError(exception, "Force CheckIn Failed.");
                    }
                }
                else
                {
                    this.logger.LogDebug("Skip DmClient Check-in for this handler.");
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Force CheckIn Failed.");
            }
        }

        /// <summary>
        /// Not cached: each call, including each ForceDmCheckInAsync, asks the enrollment status
        /// manager again.
        /// </summary>
        public Task<AgentBehaviourType> GetAgentBehaviourTypeAsync()
        {
            return this.enrollmentStatusManager.GetAgentBehaviourAsync();
        }

        public string GetBundleId() => "com.lanvaren.windowsprotectionagent";

        public SampleType GetDefaultSampleType()
        {
            return SampleType.Comprehensive;
        }

        public int GetDeviceType() => (int)PlatformType.WindowsDesktop;

        public PlatformType GetPlatformType()
        {
            return PlatformType.WindowsDesktop;
        }

        // Decides the command queue flow for a command
        public bool IsCommandPostAckRequired(DeviceQueueCommandType type)
        {
            // Exactly the complement of IsCommandPreAckRequired. CorrelationIds commands are
            // acknowledged before processing and never after, and every other type is acknowledged
            // after and never before.
            return type != DeviceQueueCommandType.CorrelationIds;
        }

        // Decides the command queue flow for a command
        public bool IsCommandPreAckRequired(DeviceQueueCommandType type)
        {
            return type == DeviceQueueCommandType.CorrelationIds;
        }

        /// <summary>
        /// Treats the registry as authoritative. When the registry has a UDID that differs from the
        /// stored one, the registry value overwrites both the store and the in-memory cache. With
        /// no registry value, nothing changes.
        /// </summary>
        public async Task ReconcileDeviceUdidAsync()
        {
            var udidFromRegistry = this.dmEnrollmentHandler.GetUdidFromRegistry();
            if (string.IsNullOrEmpty(udidFromRegistry))
            {
                this.logger.LogDebug("No UDID found in registry, skipping reconciliation.");
                return;
            }

            // Defaults to an empty string, so a missing stored UDID compares as different and gets
            // replaced by the registry value.
            var udidFromDatabase = await this.agentSettingBusiness.GetSettingAsync("Udid", string.Empty)
                .ConfigureAwait(false);

            // Case-insensitive, so values that differ only in letter case count as equal and are
            // not rewritten.
            if (udidFromRegistry.Equals(udidFromDatabase, StringComparison.OrdinalIgnoreCase))
            {
                this.logger.LogDebug("No need to reconcile device UDID, registry and database values match");
                return;
            }

            this.logger.LogInformation("Reconcile Device Udid, updating udid from registry: {UdidFromRegistry}, {UdidFromDatabase}.", udidFromRegistry, udidFromDatabase);
            // Updates the cache too, so FetchDeviceUdidAsync returns the reconciled value without
            // another store read, replacing even a temporary generated UDID.
            this.deviceUdid = udidFromRegistry;
            await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "Udid",
                Value = udidFromRegistry
            }).ConfigureAwait(false);
        }
    }
}
