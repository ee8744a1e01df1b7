/*
 * Persists the update context in the registry under one subkey and exposes it both whole, through
 * Load and Save, and as per-value properties that open the key on every access. State, StateStatus
 * and OverallStatus are each kept as one text value pairing the status with a UTC timestamp, read
 * back through a typed status provider and written through that provider or as a formatted string.
 * A child subkey named Last holds a copy of the values, taken before a clear so LoadLast can still
 * read the previous run. Whole-context operations and SetValue-based setters log and swallow
 * failures instead of throwing.
 */
using System;
using System.Linq;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;

namespace EvviNo.Hub.UpdateManager
{
    public class UpdateContextProvider : IUpdateContextProvider
    {
        /// <summary>
        /// Value names shared with the status providers, so the direct writes in Save and SetState
        /// hit the same values the providers read.
        /// </summary>
        public const string UpdateStateStatusValueName = "StateStatus";
        public const string UpdateStateValueName = "State";
        public const string UpdateOverallStatusName = "OverallStatus";
        /// <summary>
        /// Relative to the key returned by OpenBaseKey; every property and method below works on
        /// this subkey or its Last child.
        /// </summary>
        private const string UpdateRegistrySubkey = @"SOFTWARE\LANVAREN\Updates";
        /// <summary>
        /// One provider per status value, all over the same subkey; each reads its value back as a
        /// typed status plus the timestamp stored with it.
        /// </summary>
        private readonly VELVEREN.Win32.Utilities.StatusProviderTyped<UpdateStatus> stateStatusProvider;
        private readonly VELVEREN.Win32.Utilities.StatusProviderTyped<UpdateState> stateProvider;
        private readonly VELVEREN.Win32.Utilities.StatusProviderTyped<UpdateStatus> overallStateProvider;
        private readonly ILogger<UpdateContextProvider> logger;
        private readonly IRegistryManager registryManager;
        private readonly IDateTimeProvider dateTimeProvider;

        public UpdateContextProvider(IRegistryManager registryManager, IDateTimeProvider dateTimeProvider, ILogger<UpdateContextProvider> logger)
        {
            this.registryManager = registryManager;
            this.dateTimeProvider = dateTimeProvider;
            this.logger = logger;
            stateStatusProvider = new VELVEREN.Win32.Utilities.StatusProviderTyped<UpdateStatus>(UpdateStateStatusValueName, UpdateRegistrySubkey, registryManager, logger);
            stateProvider = new VELVEREN.Win32.Utilities.StatusProviderTyped<UpdateState>(UpdateStateValueName, UpdateRegistrySubkey, registryManager, logger);
            overallStateProvider = new VELVEREN.Win32.Utilities.StatusProviderTyped<UpdateStatus>(UpdateOverallStatusName, UpdateRegistrySubkey, registryManager, logger);
        }

        public ILogger Logger => logger;

        public UpdateError ErrorType
        {
            // Stored as the enum name through ToString and parsed back from that string with
            // ToEnum.
            get => GetValue<string>(nameof(ErrorType)).ToEnum<UpdateError>(true);
            set => SetValue<string>(nameof(ErrorType), value.ToString());
        }

        public string ErrorDescription
        {
            get => GetValue<string>(nameof(ErrorDescription));
            set => SetValue<string>(nameof(ErrorDescription), value);
        }

        public int UpdateAttempts
        {
            get => GetValue<int>(nameof(UpdateAttempts));
            set => SetValue<int>(nameof(UpdateAttempts), value);
        }

        public string UpdateVersion
        {
            get => GetValue<string>(nameof(UpdateVersion));
            set => SetValue<string>(nameof(UpdateVersion), value);
        }

        public UpdateStatus OverallStatus
        {
            get => overallStateProvider.GetStatus(out _);
            set => overallStateProvider.SetTypedStatus(value);
        }

        public UpdateState State
        {
            get => stateProvider.GetStatus(out _);
            // Writing through the provider bypasses the private SetState, so the rule that keeps
            // State's stored timestamp when the state is unchanged does not apply here.
            set => stateProvider.SetTypedStatus(value);
        }

        public UpdateStatus StateStatus
        {
            get => stateStatusProvider.GetStatus(out _);
            set => stateStatusProvider.SetTypedStatus(value);
        }

        public bool IsImageScenario
        {
            get => GetValue<bool>(nameof(IsImageScenario));
            set => SetValue<bool>(nameof(IsImageScenario), value);
        }

        public DateTimeOffset LastDownloadAttempt
        {
            get => GetValue<DateTimeOffset>(nameof(LastDownloadAttempt), DateTimeOffset.MinValue);
            // The boxed DateTimeOffset is never null, so SetValue always writes it; the getter
            // passes MinValue as the default for a missing value.
            set => SetValue<string>(nameof(LastDownloadAttempt), value);
        }

        public DateTimeOffset NextDownloadAttempt
        {
            get => GetValue<DateTimeOffset>(nameof(NextDownloadAttempt), DateTimeOffset.MinValue);
            set => SetValue<string>(nameof(NextDownloadAttempt), value);
        }

        public string LastReportedHubVersion
        {
            get => GetValue<string>(nameof(LastReportedHubVersion));
            set => SetValue<string>(nameof(LastReportedHubVersion), value);
        }

        /// <summary>
        /// Returns a context with default values when the subkey does not exist, but null when
        /// opening or reading throws, so callers must handle both.
        /// </summary>
        public UpdateContext Load()
        {
            try
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var subkey = registryManager.OpenSubKey(localMachineKey, UpdateRegistrySubkey);
                return Load(subkey);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error loading update context");
            }

            return null;
        }

        /// <summary>
        /// Reads the snapshot written by SaveToLast, with the same empty-context and null results
        /// as Load.
        /// </summary>
        public UpdateContext LoadLast()
        {
            try
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var subkey = registryManager.OpenSubKey(localMachineKey, UpdateRegistrySubkey + @"\Last");
                return Load(subkey);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error loading update context");
            }

            return null;
        }

        /// <summary>
        /// Writes every persisted field, then the state pair through SetState and the overall
        /// status, all stamped with one UtcNow reading so their timestamps match; passing that
        /// timestamp also skips SetState's info log. The timestamps held in the context are not
        /// written, since the times come from the clock. Errors are logged, not thrown, so the
        /// caller cannot tell a failed save.
        /// </summary>
        public void Save(UpdateContext updateContext)
        {
            logger.LogInformation("Saving update context");
            try
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var subkey = registryManager.CreateSubKey(localMachineKey, UpdateRegistrySubkey);

                // Load reads these same names back with their own types, so adding or renaming a
                // field means changing both lists.
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.IsImageScenario), updateContext.IsImageScenario);
                registryManager.SetValue<int>(subkey, nameof(UpdateContext.UpdateAttempts), updateContext.UpdateAttempts);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.UpdateVersion), updateContext.UpdateVersion);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.SfdUpdateVersion), updateContext.SfdUpdateVersion);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.ErrorType), updateContext.ErrorType);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.ErrorDescription), updateContext.ErrorDescription);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.LastDownloadAttempt), updateContext.LastDownloadAttempt);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.NextDownloadAttempt), updateContext.NextDownloadAttempt);
                registryManager.SetValue<string>(subkey, nameof(UpdateContext.LastReportedHubVersion), updateContext.LastReportedHubVersion);

                var now = dateTimeProvider.UtcNow;
                SetState(subkey, updateContext.State, updateContext.StateStatus, now);

                // Rewritten only when the status changes, so the stored timestamp keeps the moment
                // the current overall status was first saved rather than the latest save.
                if (overallStateProvider.GetStatus(subkey, out _) != updateContext.OverallStatus)
                {
                    registryManager.SetValue(subkey, UpdateOverallStatusName, $"{updateContext.OverallStatus} {now:u}");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error saving update context");
            }
        }

        /// <summary>
        /// Opens the subkey writable through the registry manager's path-only overload; a null key
        /// makes the private SaveToLast return without doing anything.
        /// </summary>
        public void SaveToLast()
        {
            try
            {
                logger.LogInformation("Saving update context to last");
                using var key = registryManager.OpenSubKey(UpdateRegistrySubkey, true);
                SaveToLast(key);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error saving update context state");
            }
        }

        /// <summary>
        /// With updateLastContext set, the values are copied to Last first so LoadLast can still
        /// see the finished run.
        /// </summary>
        public void ClearContext(bool updateLastContext)
        {
            logger.LogInformation("Clearing stored update context. update last: {updateLastContext}", updateLastContext);
            try
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var subkey = registryManager.OpenSubKey(localMachineKey, UpdateRegistrySubkey, true);

                // Nothing to snapshot or clear when the subkey was never created.
                if (subkey == null)
                {
                    return;
                }

                if (updateLastContext)
                {
                    SaveToLast(subkey);
                }

                // These survive a clear: the download scheduling times, the last reported hub
                // version and the two BITS job values; everything else, State, StateStatus and
                // OverallStatus included, is deleted. Only values are enumerated, so the Last
                // subkey is kept.
                string[] preservedValues = { nameof(UpdateContext.LastDownloadAttempt), nameof(UpdateContext.NextDownloadAttempt), nameof(UpdateContext.LastReportedHubVersion), "BITSJob", "BITSJobStartTime" };
                foreach (var valueName in registryManager.GetValueNames(subkey))
                {
                    if (preservedValues.Contains(valueName))
                    {
                        continue;
                    }

                    registryManager.DeleteValue(subkey, valueName, false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error clearing update context");
            }
        }

        /// <summary>
        /// Entering a state through this overload always marks its status Started.
        /// </summary>
        public void SetState(UpdateState state)
        {
            SetState(state, UpdateStatus.Started);
        }

        public void SetState(UpdateState state, UpdateStatus status)
        {
            try
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var subkey = registryManager.CreateSubKey(localMachineKey, UpdateRegistrySubkey);
                // The timestamp is left null so the private overload logs the change and reads the
                // clock itself.
                SetState(subkey, state, status);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error setting update status");
            }
        }

        /// <summary>
        /// A null subkey yields a fresh context whose download times are MinValue from the
        /// initializers; a missing value is read with its default, and default(DateTimeOffset)
        /// equals MinValue, so both paths agree. ErrorType falls back to None when absent.
        /// </summary>
        private UpdateContext Load(RegistryKey subkey)
        {
            var updateContext = new UpdateContext();
            if (subkey != null)
            {
                logger.LogTrace("Found update key.");
                updateContext.IsImageScenario = registryManager.GetValue<bool>(subkey, nameof(UpdateContext.IsImageScenario), false);
                updateContext.UpdateAttempts = registryManager.GetValue(subkey, nameof(UpdateContext.UpdateAttempts), 0);
                updateContext.SfdUpdateVersion = registryManager.GetValue<string>(subkey, nameof(UpdateContext.SfdUpdateVersion), null);
                updateContext.UpdateVersion = registryManager.GetValue<string>(subkey, nameof(UpdateContext.UpdateVersion), null);
                updateContext.ErrorType = registryManager.GetValue(subkey, nameof(UpdateContext.ErrorType), UpdateError.None);
                updateContext.ErrorDescription = registryManager.GetValue(subkey, nameof(UpdateContext.ErrorDescription), default(string));
                updateContext.LastDownloadAttempt = registryManager.GetValue<DateTimeOffset>(subkey, nameof(UpdateContext.LastDownloadAttempt), default);
                updateContext.NextDownloadAttempt = registryManager.GetValue<DateTimeOffset>(subkey, nameof(UpdateContext.NextDownloadAttempt), default);
                updateContext.LastReportedHubVersion = registryManager.GetValue<string>(subkey, nameof(UpdateContext.LastReportedHubVersion), null);
                // One out variable is reused for the three status timestamps; each is copied into
                // the context before the next call overwrites it.
                updateContext.State = stateProvider.GetStatus(subkey, out var timestamp);
                updateContext.StateTimestamp = timestamp;
                updateContext.StateStatus = stateStatusProvider.GetStatus(subkey, out timestamp);
                updateContext.StateStatusTimestamp = timestamp;
                updateContext.OverallStatus = overallStateProvider.GetStatus(subkey, out timestamp);
                updateContext.OverallStatusTimestamp = timestamp;
            }
            else
            {
                logger.LogTrace("No update key found");
            }

            return updateContext;
        }

        /// <summary>
        /// Example: the stored State is A and the call sets A with Failed, so State is not
        /// rewritten and its timestamp still marks when A began, while StateStatus becomes Failed
        /// with the new time. A different state, or a stored State whose timestamp reads as
        /// MinValue, rewrites State as well. Both writes use the same timestamp.
        /// </summary>
        private void SetState(RegistryKey subkey, UpdateState state, UpdateStatus status, DateTimeOffset? timestamp = null)
        {
            try
            {
                if (timestamp is null)
                {
                    logger.LogInformation("Setting state to: {state} - {status}", state, status);
                }

                var existingState = stateProvider.GetStatus(subkey, out var existingTimestamp);

                timestamp ??= dateTimeProvider.UtcNow;

                if (existingState != state || existingTimestamp == DateTimeOffset.MinValue)
                {
                    logger.LogInformation("Updating the state. existing: {existingState} new state: {state}", existingState, state);
                    registryManager.SetValue(subkey, UpdateStateValueName, $"{state} {timestamp:u}");
                }
                else
                {
                    logger.LogTrace("Not updating the state. {existingState}", existingState);
                }

                registryManager.SetValue(subkey, UpdateStateStatusValueName, $"{status} {timestamp:u}");
            }
            catch (Exception ex)
            {
                // Swallowed here, so the public SetState's own catch only sees failures while
                // opening the key.
                logger.LogError(ex, "Error setting update status");
            }
        }

        /// <summary>
        /// Replaces any earlier snapshot: Last is deleted and recreated, then each value of the
        /// source key is copied with its original registry value kind. Only values are enumerated,
        /// not subkeys, so Last is never copied into itself.
        /// </summary>
        private void SaveToLast(RegistryKey sourceKey)
        {
            try
            {
                if (sourceKey == null)
                {
                    return;
                }

                logger.LogInformation("Saving update context to last");
                registryManager.DeleteSubKey(sourceKey, "Last", false);
                using var lastKey = registryManager.CreateSubKey(sourceKey, "Last", true);
                foreach (var valueName in registryManager.GetValueNames(sourceKey))
                {
                    var valueObject = registryManager.GetValue(sourceKey, valueName);
                    var valueKind = registryManager.GetValueKind(sourceKey, valueName);
                    registryManager.SetValue(lastKey, valueName, valueObject, valueKind);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error saving update context state");
            }
        }

        /// <summary>
        /// Opens the key fresh on every read and has no catch, so the getters that use it can throw
        /// where the setters only log.
        /// </summary>
        private T GetValue<T>(string name, T defaultValue = default)
        {
            using var localMachineKey = registryManager.OpenBaseKey();
            using var subkey = registryManager.OpenSubKey(localMachineKey, UpdateRegistrySubkey);
            return registryManager.GetValue(subkey, name, defaultValue);
        }

        /// <summary>
        /// A non-null value is passed on with T to the registry manager; null deletes the value if
        /// present, so assigning null to a string property removes it rather than storing anything.
        /// Every write is logged at information level with its value.
        /// </summary>
        private void SetValue<T>(string name, object value)
        {
            try
            {
                logger.LogInformation("Setting update context value {name} to {value}", name, value);
                using var localMachineKey = registryManager.OpenBaseKey();
                using var subkey = registryManager.CreateSubKey(localMachineKey, UpdateRegistrySubkey);

                if (value != null)
                {
                    registryManager.SetValue<T>(subkey, name, value);
                }
                else if (registryManager.HasValue(subkey, name))
                {
                    logger.LogInformation("Deleting update context value {name}", name);
                    registryManager.DeleteValue(subkey, name, false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error setting update context value {name} to: {value} to type {type}", name, value, typeof(T).Name);
            }
        }
    }
}
