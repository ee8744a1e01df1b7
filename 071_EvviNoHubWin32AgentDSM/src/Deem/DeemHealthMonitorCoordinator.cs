/*
 * Starts a native health monitor, listens for its status callbacks, and when the monitor reports
 * dynamic config support with the service running, pushes a stored policy document into it. A
 * callback marks readiness and calls TryStartApply, which runs at most one background apply loop
 * at a time and folds extra requests into one more pass. Each pass prefers the pending policy id:
 * it fetches the document from UEM, applies it natively, saves the last applied id and profile
 * rows, reports status, and clears the pending id. With only a last applied id, it re-fetches and
 * re-applies that document without reporting. Every mutable flag is read and written under one
 * lock.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.Profiles;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM.Interop;
using EvviNo.Hub.Win32Agent.DSM.Providers;
using ProfileExecutionContext = VELVEREN.Win32.Agent.Entity.ProfileExecutionContext;

namespace EvviNo.Hub.Win32Agent.DSM.Deem
{
    public class DeemHealthMonitorCoordinator : IDeemHealthMonitorCoordinator
    {
        /// <summary>
        /// Upper bound on bytes copied from the native status buffer; a reported size of 100000
        /// copies only 65536 bytes.
        /// </summary>
        private const int MaxStatusJsonBytes = 65536;
        /// <summary>
        /// Version reported when the action row has a blank version or no action row exists.
        /// </summary>
        private const string DefaultProfileVersion = "1";
        /// <summary>
        /// Policy store key for a policy still waiting to be applied; ApplyPolicyAsync prefers it
        /// over the last applied id.
        /// </summary>
        private const string PendingPolicyKey = "DeemPendingPolicyId";
        private const string LastAppliedPolicyKey = "LastAppliedPolicyId";
        /// <summary>
        /// How long StopMonitorAsync waits for an in-flight apply before stopping the native
        /// monitor anyway.
        /// </summary>
        private static readonly TimeSpan ApplyShutdownTimeout = TimeSpan.FromSeconds(10);
        private readonly ITlmHealthInterop tlmHealthInterop;
        private readonly IDeemPolicyStore policyStore;
        private readonly IServiceScopeFactory scopeFactory;
        private readonly ILogger<DeemHealthMonitorCoordinator> logger;
        /// <summary>
        /// Lock object guarding every mutable field below; no native call or await happens while it
        /// is held.
        /// </summary>
        private readonly object gate = new object();

        /// <summary>
        /// True from the moment TryStartApply launches RunApplyAndClearAsync until that loop
        /// decides under the lock not to run again.
        /// </summary>
        private bool applyInFlight;
        /// <summary>
        /// Set when an apply is requested during a running pass; many requests during one pass
        /// collapse into a single extra pass.
        /// </summary>
        private bool applyRequestedWhileInFlight;
        /// <summary>
        /// Task of the running apply loop, captured by StopMonitorAsync so shutdown can wait for
        /// it.
        /// </summary>
        private Task currentApplyTask;
        private bool monitorStarted;
        private bool monitorStopping;
        /// <summary>
        /// Shared start in progress; null whenever no start is running, which StopMonitorAsync uses
        /// to tell whether a stop must be deferred.
        /// </summary>
        private Lazy<bool> startAttempt;
        /// <summary>
        /// Records a stop that arrived before the native start finished, so StartMonitorCore can
        /// stop the monitor once started.
        /// </summary>
        private bool stopRequestedWhileStarting;
        /// <summary>
        /// Gates TryStartApply; set before the native start so callbacks arriving during
        /// StartHealthMonitor are not dropped.
        /// </summary>
        private bool monitorRegistered;
        private bool dynamicConfigSupported;
        /// <summary>
        /// Keeps the delegate handed to native code in a field so it stays reachable for the
        /// garbage collector while the native side may still call it.
        /// </summary>
        private TlmHealthStatusCallback rootedCallback;

        public DeemHealthMonitorCoordinator(
            ITlmHealthInterop tlmHealthInterop,
            IDeemPolicyStore policyStore,
            IServiceScopeFactory scopeFactory,
            ILogger<DeemHealthMonitorCoordinator> logger)
        {
            this.tlmHealthInterop = tlmHealthInterop;
            this.policyStore = policyStore;
            this.scopeFactory = scopeFactory;
            this.logger = logger;
        }

        /// <summary>
        /// Snapshots state under the lock and acts outside it; returns true when the monitor is
        /// already running, whether or not an apply was started.
        /// </summary>
        public bool EnsureMonitorStarted()
        {
            bool alreadyStarted;
            bool alreadyReady;

            lock (gate)
            {
                alreadyStarted = monitorStarted;
                alreadyReady = dynamicConfigSupported;
            }

            if (alreadyStarted)
            {
                // Running but no ready report yet: nothing is fetched now, and a later callback
                // reporting readiness will start the apply.
                if (!alreadyReady)
                {
                    logger.LogInformation("DEEM health monitor is already running, but dynamic config support has not been reported. Skipping the UEM policy fetch.");
                    return true;
                }

                logger.LogInformation("DEEM health monitor is already running. Applying the pending policy.");

                TryStartApply();
                return true;
            }

            // Not running yet: starts, or joins a start already in progress, and returns its
            // result.
            return StartMonitor();
        }

        public async Task StopMonitorAsync()
        {
            Task inFlightApply;

            lock (gate)
            {
                // A second stop while one is running returns at once without waiting for the
                // first.
                if (monitorStopping)
                {
                    logger.LogInformation("DEEM health monitor is already stopping. No action taken.");
                    return;
                }

                if (!monitorStarted)
                {
                    // A start is in progress: remember the stop so StartMonitorCore can stop the
                    // monitor once it is up; with no start in progress there is nothing to stop.
                    if (startAttempt != null)
                    {
                        stopRequestedWhileStarting = true;
                    }

                    return;
                }

                logger.LogInformation("Stopping DEEM health monitor.");
                // Setting this before releasing the lock makes TryStartApply and the apply loop
                // refuse new passes from here on.
                monitorStopping = true;
                // Only an apply that is actually running is waited for; the stored task may belong
                // to a finished loop.
                inFlightApply = applyInFlight ? currentApplyTask : null;
            }

            if (inFlightApply != null)
            {
                // Waits for whichever finishes first, the apply or the timeout; the apply is never
                // cancelled, only abandoned.
                Task completedTask = await Task.WhenAny(inFlightApply, Task.Delay(ApplyShutdownTimeout)).ConfigureAwait(false);

                if (!ReferenceEquals(completedTask, inFlightApply))
                {
                    logger.LogWarning("DEEM apply did not finish within {TimeoutSeconds}s of shutdown. Stopping the native monitor anyway; the apply may still be running in the background.", ApplyShutdownTimeout.TotalSeconds);
                }
            }

            bool stopSucceeded = false;

            // An exception leaves stopSucceeded false, so it is treated like a reported failure
            // below.
            try
            {
                stopSucceeded = tlmHealthInterop.StopHealthMonitor();

                if (!stopSucceeded)
                {
                    logger.LogWarning("TlmhStopHealthMonitor failed. Leaving the monitor marked as running so a later stop can retry.");
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Exception occurred while stopping the DEEM health monitor.");
            }

            lock (gate)
            {
                // On failure both flags stay true so a later StopMonitorAsync takes the stop path
                // again instead of returning as already stopped.
                monitorStarted = !stopSucceeded;
                monitorRegistered = !stopSucceeded;

                if (stopSucceeded)
                {
                    // Readiness is cleared only after a real stop, so after a restart applies wait
                    // for a fresh report from the callback.
                    dynamicConfigSupported = false;
                }

                monitorStopping = false;
            }
        }

        /// <summary>
        /// Copies at most MaxStatusJsonBytes from native memory and decodes UTF-8 up to the first
        /// NUL byte; for example size 10 with a NUL at index 7 decodes 7 bytes. A zero pointer or
        /// non-positive size yields null.
        /// </summary>
        private static string ReadStatusJson(IntPtr statusJson, int statusJsonSize)
        {
            if (statusJson == IntPtr.Zero || statusJsonSize <= 0)
            {
                return null;
            }

            int bytesToRead = Math.Min(statusJsonSize, MaxStatusJsonBytes);
            byte[] buffer = new byte[bytesToRead];

            Marshal.Copy(statusJson, buffer, 0, bytesToRead);

            int terminatorIndex = Array.IndexOf(buffer, (byte)0);
            int jsonLength = terminatorIndex >= 0 ? terminatorIndex : bytesToRead;

            return Encoding.UTF8.GetString(buffer, 0, jsonLength);
        }

        /// <summary>
        /// Loads all action rows whose ResourceUuid equals the policy id and returns the first, or
        /// null when the result is null or empty.
        /// </summary>
        private static async Task<ActionEntity> GetActionAsync(IServiceScope scope, Guid policyId)
        {
            var repository = scope.ServiceProvider.GetRequiredService<IActionRepository>();
            var actions = await repository
                .LoadAllAsync(prop => prop.ResourceUuid == policyId, CancellationToken.None)
                .ConfigureAwait(false);

            return actions?.FirstOrDefault();
        }

        /// <summary>
        /// Never returns null: blank text, a JSON null and malformed JSON all give an empty
        /// dictionary, so callers fall back to their defaults.
        /// </summary>
        private static IDictionary<string, string> DeserializeMetadata(string metadata)
        {
            if (string.IsNullOrWhiteSpace(metadata))
            {
                return new Dictionary<string, string>();
            }

            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(metadata)
                    ?? new Dictionary<string, string>();
            }
            catch (JsonException)
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Prefers the SID mapped to the user UUID and falls back to the current user's SID when
        /// that is blank; the fallback may also be blank.
        /// </summary>
        private static async Task<string> ResolveUserSidAsync(IServiceScope scope, Guid userUuid)
        {
            string userSid = await scope.ServiceProvider
                .GetRequiredService<IUserMapBusiness>()
                .GetUserSidAsync(userUuid)
                .ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(userSid))
            {
                userSid = await scope.ServiceProvider
                    .GetRequiredService<IHelper>()
                    .GetCurrentUserSidAsync()
                    .ConfigureAwait(false);
            }

            return userSid;
        }

        /// <summary>
        /// Every concurrent caller shares one Lazy, and ExecutionAndPublication runs
        /// StartMonitorCore once while the others block and receive the same result.
        /// </summary>
        private bool StartMonitor()
        {
            Lazy<bool> attempt;

            lock (gate)
            {
                // Already running, so no new attempt is created.
                if (monitorStarted)
                {
                    return true;
                }

                if (startAttempt == null)
                {
                    logger.LogInformation("Starting DEEM health monitor.");
                    startAttempt = new Lazy<bool>(StartMonitorCore, LazyThreadSafetyMode.ExecutionAndPublication);
                }

                attempt = startAttempt;
            }

            // Evaluated outside the lock because StartMonitorCore takes the same lock itself and
            // calls native code.
            bool startSucceeded = attempt.Value;

            lock (gate)
            {
                // Only the attempt just evaluated is cleared, so after a failure the next call
                // creates a fresh Lazy and really retries instead of reusing the cached false.
                if (ReferenceEquals(startAttempt, attempt))
                {
                    startAttempt = null;
                }
            }

            return startSucceeded;
        }

        private bool StartMonitorCore()
        {
            // Created once and reused by later restarts, so the native side always receives the
            // same rooted delegate.
            if (rootedCallback == null)
            {
                rootedCallback = OnHealthStatus;
            }

            lock (gate)
            {
                // Registered before the native call because the callback may fire during
                // StartHealthMonitor; readiness is reset so a report from an earlier run is not
                // reused.
                monitorRegistered = true;
                dynamicConfigSupported = false;
            }

            bool started = false;

            // Every failure is logged and leaves started false; nothing is rethrown to callers of
            // EnsureMonitorStarted.
            try
            {
                started = tlmHealthInterop.StartHealthMonitor(rootedCallback);

                if (!started)
                {
                    logger.LogError("TlmhStartHealthMonitor failed. No UEM call made.");
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is BadImageFormatException)
            {
                logger.LogError(ex, "TLM Health library could not be loaded for TlmhStartHealthMonitor. No UEM call made.");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while starting the DEEM health monitor. No UEM call made.");
            }

            bool stopWhileStarting;

            lock (gate)
            {
                // Final state matches the native outcome; on failure registration is withdrawn so
                // late callbacks are dropped.
                monitorStarted = started;
                monitorRegistered = started;

                if (!started)
                {
                    dynamicConfigSupported = false;
                }

                // Read and cleared together so one deferred stop is acted on at most once.
                stopWhileStarting = stopRequestedWhileStarting;
                stopRequestedWhileStarting = false;
            }

            if (started && stopWhileStarting)
            {
                logger.LogInformation("Stop was requested while the DEEM health monitor was starting. Stopping it now.");
                StopMonitorAsync();
            }

            return started;
        }

        /// <summary>
        /// Invoked by native code; the outer catch keeps exceptions from returning into the native
        /// caller. userData is not read.
        /// </summary>
        private void OnHealthStatus(IntPtr userData, IntPtr statusJson, int statusJsonSize)
        {
            try
            {
                if (!DeemHealthStatus.TryParse(ReadStatusJson(statusJson, statusJsonSize), out DeemHealthStatus status))
                {
                    logger.LogWarning("DEEM health status payload could not be parsed. No UEM call made.");
                    return;
                }

                // Both conditions must hold; for ServiceRunning only an explicit true counts.
                bool ready = status.IsDynamicConfigSupported && status.ServiceRunning == true;

                lock (gate)
                {
                    // Stored even when false so EnsureMonitorStarted and TryStartApply skip
                    // applies until a later report says ready.
                    dynamicConfigSupported = ready;
                }

                if (!ready)
                {
                    logger.LogInformation(
                        "DEEM reports dynamic config is not supported (version {DeemVersion}). Skipping the UEM policy fetch. ServiceRunning:{ServiceRunning}",
                        status.DeemVersion,
                        status.ServiceRunning);
                    return;
                }

                TryStartApply();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while handling DEEM health status callback. No UEM call made.");
            }
        }

        /// <summary>
        /// Checks run in a fixed order under the lock, and the task is assigned before the lock is
        /// released so StopMonitorAsync always sees the task whose flag it reads.
        /// </summary>
        private void TryStartApply()
        {
            lock (gate)
            {
                if (!dynamicConfigSupported)
                {
                    logger.LogInformation("DEEM has not reported dynamic config support. Skipping the UEM policy fetch.");
                    return;
                }

                if (!monitorRegistered)
                {
                    logger.LogDebug("Health monitor is not registered. Dropping this callback.");
                    return;
                }

                if (monitorStopping)
                {
                    logger.LogDebug("Health monitor is stopping. Dropping this callback instead of starting a new apply.");
                    return;
                }

                if (applyInFlight)
                {
                    // No second loop is started; the running loop sees this flag and makes one
                    // more pass.
                    applyRequestedWhileInFlight = true;
                    logger.LogDebug("An apply attempt is already in flight. Another policy-selection pass will run when it completes.");
                    return;
                }

                applyInFlight = true;

                // Task.Run keeps the native callback thread from waiting on UEM calls and the
                // native config call.
                currentApplyTask = Task.Run(() => RunApplyAndClearAsync());
            }

            logger.LogInformation("DEEM reports dynamic config supported. Applying pending policy.");
        }

        /// <summary>
        /// After each pass, the decision to go again and the clearing of applyInFlight happen in
        /// the same lock, so a request arriving before the decision is picked up by this loop and
        /// one arriving after it starts a new loop. Two requests during one pass yield exactly one
        /// extra pass.
        /// </summary>
        private async Task RunApplyAndClearAsync()
        {
            while (true)
            {
                try
                {
                    // A thrown pass is logged and the loop still reaches the re-run decision, so
                    // applyInFlight cannot stay stuck at true.
                    await ApplyPolicyAsync().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "DEEM apply failed unexpectedly.");
                }

                lock (gate)
                {
                    bool canApplyAgain = applyRequestedWhileInFlight
                        && dynamicConfigSupported
                        && monitorRegistered
                        && !monitorStopping;

                    // Cleared every time so a request is never served twice.
                    applyRequestedWhileInFlight = false;

                    if (!canApplyAgain)
                    {
                        applyInFlight = false;
                        break;
                    }
                }

                logger.LogInformation("A DEEM apply was requested while one was in flight. Selecting the policy again.");
            }
        }

        private async Task ApplyPolicyAsync()
        {
            try
            {
                Guid? pendingPolicyId = await policyStore.GetStoredPolicyIdAsync(PendingPolicyKey).ConfigureAwait(false);
                // The last applied id is only read when no pending id exists; pendingPolicyId
                // stays null in that case, which selects the replay path below.
                Guid? policyId = pendingPolicyId
                    ?? await policyStore.GetStoredPolicyIdAsync(LastAppliedPolicyKey).ConfigureAwait(false);

                if (policyId == null)
                {
                    logger.LogDebug("No pending or last applied DEEM policy to apply.");
                    return;
                }

                // The device UUID is needed by every fetch, so without it nothing is fetched or
                // reported.
                Guid? deviceUuid = await policyStore.GetDeviceUuidAsync().ConfigureAwait(false);

                if (deviceUuid == null)
                {
                    logger.LogError("DEEM policy {PolicyId} exists but DeviceUuid is missing from Agent Settings.", policyId.Value);
                    return;
                }

                // One scope per pass; all repositories, reporters and the API provider come from
                // it and are disposed when the pass ends.
                using (IServiceScope scope = scopeFactory.CreateScope())
                {
                    var apiProvider = scope.ServiceProvider.GetRequiredService<IDeemConfigApiProvider>();

                    // Replay path: no action lookup, no status report and no change to stored ids.
                    if (pendingPolicyId == null)
                    {
                        await ReplayLastAppliedPolicyAsync(apiProvider, deviceUuid.Value, policyId.Value).ConfigureAwait(false);
                        return;
                    }

                    ActionEntity action = await GetActionAsync(scope, policyId.Value).ConfigureAwait(false);

                    if (action == null)
                    {
                        // The pending id is cleared after reporting, so later passes fall back to
                        // the last applied id rather than failing on the same policy.
                        logger.LogError("No action row found for pending DEEM policy {PolicyId}. Reporting INSTALL_FAILED and clearing the pending id.", policyId.Value);
                        await ReportInstallStatusAsync(scope, policyId.Value, DefaultProfileVersion, ProfileInstallationStatus.INSTALL_FAILED).ConfigureAwait(false);
                        await policyStore.ClearPendingAsync(policyId.Value).ConfigureAwait(false);
                        return;
                    }

                    string version = string.IsNullOrWhiteSpace(action.Version)
                        ? DefaultProfileVersion
                        : action.Version;

                    string configJson;

                    try
                    {
                        // On fetch, empty document or native failure below, INSTALL_FAILED is
                        // reported but the pending id is kept, so the next pass retries the same
                        // policy.
                        configJson = await apiProvider.FetchConfigurationAsync(deviceUuid.Value, policyId.Value).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Failed to fetch DEEM policy {PolicyId} from UEM.", policyId.Value);
                        await ReportInstallStatusAsync(scope, policyId.Value, version, ProfileInstallationStatus.INSTALL_FAILED).ConfigureAwait(false);
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(configJson))
                    {
                        logger.LogError("UEM returned an empty DEEM policy document for {PolicyId}. Reporting INSTALL_FAILED.", policyId.Value);
                        await ReportInstallStatusAsync(scope, policyId.Value, version, ProfileInstallationStatus.INSTALL_FAILED).ConfigureAwait(false);
                        return;
                    }

                    bool setConfigSucceeded;

                    try
                    {
                        // Runs outside the lock; the native call may take time.
                        setConfigSucceeded = await tlmHealthInterop.SetConfig(configJson).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "TlmhSetConfig threw while applying DEEM policy {PolicyId}. Reporting INSTALL_FAILED.", policyId.Value);
                        await ReportInstallStatusAsync(scope, policyId.Value, version, ProfileInstallationStatus.INSTALL_FAILED).ConfigureAwait(false);
                        return;
                    }

                    if (!setConfigSucceeded)
                    {
                        logger.LogError("TlmhSetConfig failed for DEEM policy {PolicyId}. Reporting INSTALL_FAILED.", policyId.Value);
                        await ReportInstallStatusAsync(scope, policyId.Value, version, ProfileInstallationStatus.INSTALL_FAILED).ConfigureAwait(false);
                        return;
                    }

                    // The last applied id is saved before profile rows and status, so a replay
                    // after restart uses this policy even if later steps fail.
                    if (!await policyStore.SaveStoredPolicyIdAsync(policyId.Value, LastAppliedPolicyKey).ConfigureAwait(false))
                    {
                        logger.LogError(
                            "DEEM policy {PolicyId} was applied, but the last applied policy id was not saved. Pending id kept for retry.",
                            policyId.Value);
                        return;
                    }

                    // Saved before reporting, but its result is checked only after the report, so
                    // INSTALL_SUCCESS is sent even when the profile rows failed to save.
                    bool profileSaved = await SaveProfileDataAsync(scope, policyId.Value, action).ConfigureAwait(false);

                    try
                    {
                        await ReportInstallStatusAsync(scope, policyId.Value, version, ProfileInstallationStatus.INSTALL_SUCCESS).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(
                            ex,
                            "DEEM policy {PolicyId} applied but profile status was not sent. Pending id kept for retry.",
                            policyId.Value);
                        return;
                    }

                    if (!profileSaved)
                    {
                        logger.LogError(
                            "DEEM policy {PolicyId} applied and reported, but the profile row was not saved. " +
                            "Pending id kept so the next apply retries.",
                            policyId.Value);
                        return;
                    }

                    // Pending is cleared only after the config, last applied id, status report and
                    // profile rows all succeeded.
                    await policyStore.ClearPendingAsync(policyId.Value).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Catches failures in store reads and in failure-path status reports; the pending
                // id stays in place for the next pass.
                logger.LogError(ex, "Exception while applying DEEM policy. No profile status sent.");
            }
        }

        /// <summary>
        /// Fetches and re-applies the last applied policy; every failure is logged and swallowed,
        /// and nothing is reported to UEM or changed in the store.
        /// </summary>
        private async Task ReplayLastAppliedPolicyAsync(
            IDeemConfigApiProvider apiProvider,
            Guid deviceUuid,
            Guid policyId)
        {
            bool applyingConfig = false;

            try
            {
                string configJson = await apiProvider
                    .FetchConfigurationAsync(deviceUuid, policyId)
                    .ConfigureAwait(false);

                if (string.IsNullOrWhiteSpace(configJson))
                {
                    logger.LogError(
                        "UEM returned an empty DEEM policy document for last applied policy {PolicyId}.",
                        policyId);
                    return;
                }

                // Marks that the fetch is done, so the shared catch can tell a failed fetch from a
                // failed native config call.
                applyingConfig = true;

                if (!await tlmHealthInterop.SetConfig(configJson).ConfigureAwait(false))
                {
                    logger.LogError(
                        "TlmhSetConfig failed while replaying last applied DEEM policy {PolicyId}.",
                        policyId);
                    return;
                }
            }
            catch (Exception ex)
            {
                if (applyingConfig)
                {
                    logger.LogError(
                        ex,
                        "TlmhSetConfig threw while replaying last applied DEEM policy {PolicyId}.",
                        policyId);
                    return;
                }

                logger.LogError(
                    ex,
                    "Failed to fetch last applied DEEM policy {PolicyId} from UEM.",
                    policyId);
            }
        }

        /// <summary>
        /// Builds profile and group rows from the action metadata with fallback values, saving the
        /// profile first and the group only after that succeeds; returns false on any failed save
        /// or exception and does not throw.
        /// </summary>
        private async Task<bool> SaveProfileDataAsync(IServiceScope scope, Guid policyId, ActionEntity action)
        {
            try
            {
                var metadata = DeserializeMetadata(action.MetaData);
                ProfileExecutionContext context = metadata.GetProfileExecutionContext();

                // Missing metadata keys fall back to the policy id for name and unique key, "-1"
                // for user and an empty creation time.
                string profileName = metadata.GetPropertyValueOrDefault("display_name", policyId.ToString());
                var profile = new ProfilexModel
                {
                    Name = profileName,
                    UniqueId = metadata.GetPropertyValueOrDefault("resource_unique_key", policyId.ToString()),
                    Status = "Success",
                    UserId = metadata.GetPropertyValueOrDefault("user", "-1"),
                    ProfileUuid = policyId.ToString(),
                    Version = action.Version,
                    ProfileContext = context.ToString().ToUpper(CultureInfo.InvariantCulture),
                    CreatedOn = metadata.GetPropertyValueOrDefault("resource_created_at", string.Empty)
                };

                // The SID is resolved for every profile and handed to the profile, which decides
                // from its own context whether to use it.
                string userSid = await ResolveUserSidAsync(scope, action.UserUuid).ConfigureAwait(false);
                profile.SetUserSidIfUserContextProfileOrDefault(userSid);

                var profilexBusiness = scope.ServiceProvider.GetRequiredService<IProfilexBusiness>();
                var profileGroupBusiness = scope.ServiceProvider.GetRequiredService<IProfileGroupBusiness>();

                bool isProfileSaved = await profilexBusiness.SaveProfilexBusinessAsync(profile).ConfigureAwait(false);

                if (!isProfileSaved)
                {
                    logger.LogWarning(
                        "Subtype profile metadata save returned false for profile {ProfileUuid}. profileSaved={IsProfileSaved}. Skipping ProfileGroup save.",
                        policyId,
                        isProfileSaved);

                    return false;
                }

                // The group row reuses the profile's name, user, creation time and CompositeKey,
                // so the profile must be built and saved first.
                bool isProfileGroupSaved = await profileGroupBusiness.SaveProfileGroupBusinessAsync(new ProfileGroupModel
                {
                    Id = policyId.ToString(),
                    Name = profileName,
                    ProfileId = profile.CompositeKey,
                    Type = metadata.GetPropertyValueOrDefault("resource_sub_type", action.ResourceType.ToString()),
                    ProfileExecutionContext = context,
                    UserId = profile.UserId,
                    CreatedOn = profile.CreatedOn
                }).ConfigureAwait(false);

                if (!isProfileGroupSaved)
                {
                    logger.LogWarning(
                        "Subtype profile metadata save returned false for profile {ProfileUuid}. profileSaved={IsProfileSaved}, groupSaved={IsProfileGroupSaved}",
                        policyId,
                        isProfileSaved,
                        isProfileGroupSaved);

                    return false;
                }

                logger.LogInformation(
                    "Saved DEEM profile {PolicyId} version {Version} to Profilex/ProfileGroup.",
                    policyId,
                    profile.Version);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to save subtype profile data for profile {ProfileUuid}.", policyId);
                return false;
            }
        }

        /// <summary>
        /// Sends a single-entry status list and logs only after the send completes; exceptions from
        /// the reporter reach the caller.
        /// </summary>
        private async Task ReportInstallStatusAsync(
            IServiceScope scope,
            Guid policyId,
            string version,
            ProfileInstallationStatus status)
        {
            await scope.ServiceProvider
                .GetRequiredService<IProfileStatusReporter>()
                .SendProfileStatusAsync(new List<ProfileStatusModel>
                {
                    new ProfileStatusModel
                    {
                        ProfileUuid = policyId,
                        Version = version,
                        Status = status.ToString()
                    }
                })
                .ConfigureAwait(false);

            logger.LogInformation("Reported DEEM profile {PolicyId} {Status}.", policyId, status);
        }
    }
}
