/*
 * Persists update progress as named values under the Updates registry key, either one value per
 * call through the properties or a whole UpdateContext through Load and Save. Save and SetState
 * write State, StateStatus and OverallStatus as the enum name, a space and a UTC time in u format
 * (yyyy-MM-dd HH:mm:ssZ). Three StatusProviderTyped readers parse these back along with that time.
 * Load, Save, SetState, ClearContext and SetValue catch and log exceptions, so a failed load
 * returns null and a failed write is only logged. The Last subkey holds a copy of all values;
 * LoadLast reads it and ClearContext refreshes it before deleting.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Linq;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;

namespace EvviNo.Hub.UpdateManager
{
    public class UpdateContextProvider : IUpdateContextProvider
    {
        /// <summary>
        /// Value names of the three timestamped entries; each StatusProviderTyped built in the
        /// constructor handles one, and Save and SetState also write them directly.
        /// </summary>
        public const string UpdateStateStatusValueName = "StateStatus";
        public const string UpdateStateValueName = "State";
        public const string UpdateOverallStatusName = "OverallStatus";

        /// <summary>
        /// Relative path opened under OpenBaseKey's key; SaveToLast and LoadLast use its Last
        /// subkey for the snapshot.
        /// </summary>
        private const string UpdatesRegistryKey = "SOFTWARE\\LANVAREN\\Updates";

        /// <summary>
        /// One typed reader per timestamped value, all bound to the same key path and registry
        /// manager; their GetStatus(subkey, out ...) overload lets Load, Save and SetState reuse a
        /// key they already opened.
        /// </summary>
        private readonly StatusProviderTyped<UpdateStatus> stateStatusProvider;
        private readonly StatusProviderTyped<UpdateState> stateProvider;
        private readonly StatusProviderTyped<UpdateStatus> overallStateProvider;
        private readonly ILogger<UpdateContextProvider> logger;
        private readonly IRegistryManager registryManager;
        private readonly IDateTimeProvider dateTimeProvider;

        public UpdateContextProvider(
            IRegistryManager registryManager,
            IDateTimeProvider dateTimeProvider,
            ILogger<UpdateContextProvider> logger)
        {
            this.registryManager = registryManager;
            this.dateTimeProvider = dateTimeProvider;
            this.logger = logger;
            // The providers are built from this.registryManager and this.logger, so those
            // assignments must come first.
            this.stateStatusProvider = new StatusProviderTyped<UpdateStatus>(UpdateContextProvider.UpdateStateStatusValueName, UpdatesRegistryKey, this.registryManager, this.logger);
            this.stateProvider = new StatusProviderTyped<UpdateState>(UpdateContextProvider.UpdateStateValueName, UpdatesRegistryKey, this.registryManager, this.logger);
            this.overallStateProvider = new StatusProviderTyped<UpdateStatus>(UpdateContextProvider.UpdateOverallStatusName, UpdatesRegistryKey, this.registryManager, this.logger);
        }

        #region Properties
        /// <summary>
        /// Exposed through IUpdateContextProvider so that extension methods such as StartOrContinue
        /// log through this provider's logger.
        /// </summary>
        public ILogger Logger => this.logger;

        /// <summary>
        /// Each property get or set opens the registry afresh and touches only its own value,
        /// independent of any loaded UpdateContext; ErrorType is stored as the enum name text and
        /// parsed back with ToEnum.
        /// </summary>
        public UpdateError ErrorType
        {
            get => this.GetValue<string>(nameof(this.ErrorType)).ToEnum<UpdateError>(true);
            set => this.SetValue<string>(nameof(this.ErrorType), value.ToString());
        }

        public string ErrorDescription
        {
            get => this.GetValue<string>(nameof(this.ErrorDescription));
            set => this.SetValue<string>(nameof(this.ErrorDescription), value);
        }

        /// <summary>
        /// With no fallback given, GetValue passes default(int), which is 0, to the registry
        /// manager.
        /// </summary>
        public int UpdateAttempts
        {
            get => this.GetValue<int>(nameof(this.UpdateAttempts));
            set => this.SetValue<int>(nameof(this.UpdateAttempts), value);
        }

        public string UpdateVersion
        {
            get => this.GetValue<string>(nameof(this.UpdateVersion));
            set => this.SetValue<string>(nameof(this.UpdateVersion), value);
        }

        /// <summary>
        /// The three status properties go through the typed providers, and their getters discard
        /// the stored timestamp.
        /// </summary>
        public UpdateStatus OverallStatus
        {
            get => this.overallStateProvider.GetStatus(out _);
            set => this.overallStateProvider.SetTypedStatus(value);
        }

        public UpdateState State
        {
            get => this.stateProvider.GetStatus(out _);
            set => this.stateProvider.SetTypedStatus(value);
        }

        public UpdateStatus StateStatus
        {
            get => this.stateStatusProvider.GetStatus(out _);
            set => this.stateStatusProvider.SetTypedStatus(value);
        }

        public bool IsImageScenario
        {
            get => this.GetValue<bool>(nameof(this.IsImageScenario));
            set => this.SetValue<bool>(nameof(this.IsImageScenario), value);
        }

        /// <summary>
        /// Read as a DateTimeOffset with MinValue as the fallback, but written through
        /// SetValue&lt;string&gt;; being a struct, it is never null, so the setter never takes
        /// SetValue's delete path.
        /// </summary>
        public DateTimeOffset LastDownloadAttempt
        {
            get => this.GetValue<DateTimeOffset>(nameof(this.LastDownloadAttempt), DateTimeOffset.MinValue);
            set => this.SetValue<string>(nameof(this.LastDownloadAttempt), value);
        }

        public DateTimeOffset NextDownloadAttempt
        {
            get => this.GetValue<DateTimeOffset>(nameof(this.NextDownloadAttempt), DateTimeOffset.MinValue);
            set => this.SetValue<string>(nameof(this.NextDownloadAttempt), value);
        }

        public string LastReportedHubVersion
        {
            get => this.GetValue<string>(nameof(this.LastReportedHubVersion));
            set => this.SetValue<string>(nameof(this.LastReportedHubVersion), value);
        }

        #endregion

        #region Load Methods
        /// <summary>
        /// Returns null only when opening or reading throws; a missing Updates key still yields a
        /// new UpdateContext with default values.
        /// </summary>
        public UpdateContext Load()
        {
            try
            {
                using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
                using (RegistryKey updateStateKey = this.registryManager.OpenSubKey(baseKey, UpdatesRegistryKey))
                {
                    return this.Load(updateStateKey);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error loading update context");
            }

            return null;
        }

        /// <summary>
        /// Same as Load, but reads the Last subkey that SaveToLast and ClearContext fill.
        /// </summary>
        public UpdateContext LoadLast()
        {
            try
            {
                using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
                using (RegistryKey updateStateKey = this.registryManager.OpenSubKey(baseKey, $"{UpdatesRegistryKey}\\Last"))
                {
                    return this.Load(updateStateKey);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error loading update context");
            }

            return null;
        }

        #endregion

        #region Save Methods
        /// <summary>
        /// Creates the key if needed and writes every stored field except StateTimestamp,
        /// StateStatusTimestamp and OverallStatusTimestamp; those entries get their time from the
        /// clock here instead.
        /// </summary>
        public void Save(UpdateContext updateContext)
        {
            this.logger.LogInformation("Saving update context");
            try
            {
                using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
                using (var updateStateKey = this.registryManager.CreateSubKey(baseKey, UpdatesRegistryKey))
                {
                    // IsImageScenario, ErrorType and the download times go through the string
                    // overload, while Load reads them back with bool, UpdateError and
                    // DateTimeOffset fallbacks.
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.IsImageScenario), updateContext.IsImageScenario);
                    this.registryManager.SetValue<int>(updateStateKey, nameof(updateContext.UpdateAttempts), updateContext.UpdateAttempts);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.UpdateVersion), updateContext.UpdateVersion);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.SfdUpdateVersion), updateContext.SfdUpdateVersion);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.ErrorType), updateContext.ErrorType);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.ErrorDescription), updateContext.ErrorDescription);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.LastDownloadAttempt), updateContext.LastDownloadAttempt);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.NextDownloadAttempt), updateContext.NextDownloadAttempt);
                    this.registryManager.SetValue<string>(updateStateKey, nameof(updateContext.LastReportedHubVersion), updateContext.LastReportedHubVersion);

                    // Taken once for the OverallStatus entry; SetState below reads UtcNow again,
                    // so the two stamps can differ slightly.
                    DateTime timeStamp = this.dateTimeProvider.UtcNow;
                    this.SetState(updateStateKey, updateContext.State, updateContext.StateStatus);

                    // OverallStatus is rewritten only when it differs from the stored value, so
                    // its time marks the last change; saving Completed twice keeps the first
                    // save's time.
                    if (this.overallStateProvider.GetStatus(updateStateKey, out _) != updateContext.OverallStatus)
                    {
                        this.registryManager.SetValue(updateStateKey, UpdateContextProvider.UpdateOverallStatusName, $"{updateContext.OverallStatus} {timeStamp:u}");
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error saving update context");
            }
        }

        /// <summary>
        /// Opens the key with the path-and-writable overload instead of the base-key pair used
        /// elsewhere; the private SaveToLast ignores a null key.
        /// </summary>
        public void SaveToLast()
        {
            try
            {
                this.logger.LogInformation("Saving update context to last");
                using (RegistryKey baseKey = this.registryManager.OpenSubKey(UpdatesRegistryKey, true))
                {
                    this.SaveToLast(baseKey);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error saving update context state");
            }
        }

        #endregion

        #region Cleanup Methods
        /// <summary>
        /// Deletes every value under the Updates key except those in keepEntries, leaving subkeys
        /// such as Last untouched; when updateLastContext is set, it first copies all values, kept
        /// ones included, into Last.
        /// </summary>
        public void ClearContext(bool updateLastContext)
        {
            this.logger.LogInformation("Clearing stored update context. update last: {updateLastContext}", updateLastContext);
            try
            {
                // These five names survive a clear; matching uses LINQ Contains with the default
                // string comparer, so it is exact and case-sensitive.
                string[] keepEntries = new[]
                {
                    nameof(this.LastDownloadAttempt),
                    nameof(this.NextDownloadAttempt),
                    nameof(this.LastReportedHubVersion),
                    "BITSJob",
                    "BITSJobStartTime"
                };

                using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
                using (RegistryKey updateKey = this.registryManager.OpenSubKey(baseKey, UpdatesRegistryKey, true))
                {
                    // When OpenSubKey returns null there is nothing to clear, and the Last copy is
                    // skipped too.
                    if (updateKey == null)
                    {
                        return;
                    }

                    if (updateLastContext)
                    {
                        // Copied before the deletions below so that Last holds the values being
                        // cleared.
                        this.SaveToLast(updateKey);
                    }

                    // Delete existing entries
                    foreach (var valueName in this.registryManager.GetValueNames(updateKey))
                    {
                        if (!keepEntries.Contains(valueName))
                        {
                            this.registryManager.DeleteValue(updateKey, valueName, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error clearing update context");
            }
        }
        #endregion

        #region SetState Methods
        /// <summary>
        /// Shorthand that moves to the given state with status Started.
        /// </summary>
        public void SetState(UpdateState state)
        {
            this.SetState(state, UpdateStatus.Started);
        }

        /// <summary>
        /// Creates the key if needed and hands off to the private overload, which stamps both
        /// entries with the current UTC time.
        /// </summary>
        public void SetState(UpdateState state, UpdateStatus status)
        {
            try
            {
                using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
                using (RegistryKey updateStateKey = this.registryManager.CreateSubKey(baseKey, UpdatesRegistryKey))
                {
                    this.SetState(updateStateKey, state, status);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error setting update status");
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A null key gives an all-default context, so callers of Load cannot tell a missing key
        /// from an empty one.
        /// </summary>
        private UpdateContext Load(RegistryKey subkey)
        {
            var updateContext = new UpdateContext();
            if (subkey != null)
            {
                this.logger.LogTrace("Found update key.");

                updateContext.IsImageScenario = this.registryManager.GetValue(subkey, nameof(updateContext.IsImageScenario), false);
                updateContext.UpdateAttempts = this.registryManager.GetValue(subkey, nameof(updateContext.UpdateAttempts), 0);
                updateContext.SfdUpdateVersion = this.registryManager.GetValue<string>(subkey, nameof(updateContext.SfdUpdateVersion), null);
                updateContext.UpdateVersion = this.registryManager.GetValue<string>(subkey, nameof(updateContext.UpdateVersion), null);
                updateContext.ErrorType = this.registryManager.GetValue(subkey, nameof(updateContext.ErrorType), UpdateError.None);
                updateContext.ErrorDescription = this.registryManager.GetValue<string>(subkey, nameof(updateContext.ErrorDescription), null);
                // default(DateTimeOffset) equals DateTimeOffset.MinValue, matching UpdateContext's
                // initial values and the property getters' fallback.
                updateContext.LastDownloadAttempt = this.registryManager.GetValue(subkey, nameof(updateContext.LastDownloadAttempt), default(DateTimeOffset));
                updateContext.NextDownloadAttempt = this.registryManager.GetValue(subkey, nameof(updateContext.NextDownloadAttempt), default(DateTimeOffset));
                updateContext.LastReportedHubVersion = this.registryManager.GetValue<string>(subkey, nameof(updateContext.LastReportedHubVersion), null);


                // Each GetStatus call parses one stored entry and returns its time through the out
                // variable, which is reused for the three entries in turn.
                updateContext.State = this.stateProvider.GetStatus(subkey, out DateTimeOffset timeStamp);
                updateContext.StateTimestamp = timeStamp;

                updateContext.StateStatus = this.stateStatusProvider.GetStatus(subkey, out timeStamp);
                updateContext.StateStatusTimestamp = timeStamp;

                updateContext.OverallStatus = this.overallStateProvider.GetStatus(subkey, out timeStamp);
                updateContext.OverallStatusTimestamp = timeStamp;
            }
            else
            {
                this.logger.LogTrace("No update key found");
            }

            return updateContext;
        }

        /// <summary>
        /// A given timestamp skips the info log and is used for both entries; with none, the
        /// current UTC time is taken after the existing state is read.
        /// </summary>
        private void SetState(RegistryKey subkey, UpdateState state, UpdateStatus status, DateTimeOffset? timestamp = null)
        {
            try
            {
                if (!timestamp.HasValue)
                {
                    this.logger.LogInformation("Setting state to: {state} - {status}", state, status);
                }

                UpdateState existingState;
                DateTimeOffset existingTimeStamp;

                existingState = this.stateProvider.GetStatus(subkey, out existingTimeStamp);

                if (!timestamp.HasValue)
                {
                    timestamp = this.dateTimeProvider.UtcNow;
                }

                // State is rewritten only when it changes or its stored time reads as MinValue, so
                // StateTimestamp marks when the state began; for example, after (X, Started),
                // calling with (X, Completed) keeps X's start time and restamps only StateStatus.
                if (existingState != state || existingTimeStamp == DateTimeOffset.MinValue)
                {
                    this.logger.LogInformation("Updating the state. existing: {existingState} new state: {state}", existingState, state);
                    this.registryManager.SetValue(subkey, UpdateContextProvider.UpdateStateValueName, $"{state} {timestamp:u}");
                }
                else
                {
                    this.logger.LogTrace("Not updating the state. {existingState}", existingState);
                }

                // StateStatus is always rewritten, so its time records the latest call.
                this.registryManager.SetValue(subkey, UpdateContextProvider.UpdateStateStatusValueName, $"{status} {timestamp:u}");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error setting update status");
            }
        }

        /// <summary>
        /// Replaces the Last subkey with a copy of every value in sourceKey, each keeping its
        /// registry kind; subkeys of sourceKey are not copied.
        /// </summary>
        private void SaveToLast(RegistryKey sourceKey)
        {
            try
            {
                if (sourceKey == null)
                {
                    return;
                }

                this.logger.LogInformation("Saving update context to last");
                // Deleting Last first drops values from an older snapshot that are no longer in
                // sourceKey.
                this.registryManager.DeleteSubKey(sourceKey, "Last", false);
                using (RegistryKey dest = this.registryManager.CreateSubKey(sourceKey, "Last", true))
                {
                    foreach (string valueName in this.registryManager.GetValueNames(sourceKey))
                    {
                        object value = this.registryManager.GetValue(sourceKey, valueName);
                        RegistryValueKind kind = this.registryManager.GetValueKind(sourceKey, valueName);

                        this.registryManager.SetValue(dest, valueName, value, kind);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error saving update context state");
            }
        }

        /// <summary>
        /// Opens the key read-only on each call and catches nothing, so errors from opening or
        /// reading reach the property's caller.
        /// </summary>
        private T GetValue<T>(string name, T defaultValue = default(T))
        {
            using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
            using (RegistryKey updateStateKey = this.registryManager.OpenSubKey(baseKey, UpdatesRegistryKey))
            {
                return this.registryManager.GetValue(updateStateKey, name, defaultValue);
            }
        }

        /// <summary>
        /// T only picks the registryManager.SetValue overload; value stays an object. A null value
        /// deletes the entry, when present, instead of writing it, so setting ErrorDescription to
        /// null removes it; failures are only logged.
        /// </summary>
        private void SetValue<T>(string name, object value)
        {
            try
            {
                this.logger.LogInformation("Setting update context value {name} to {value}", name, value);
                using (RegistryKey baseKey = this.registryManager.OpenBaseKey())
                using (RegistryKey updateStateKey = this.registryManager.CreateSubKey(baseKey, UpdatesRegistryKey))
                {
                    if (value != null)
                    {
                        this.registryManager.SetValue<T>(updateStateKey, name, value);
                    }
                    else if (this.registryManager.HasValue(updateStateKey, name))
                    {
                        this.logger.LogInformation("Deleting update context value {name}", name);
                        this.registryManager.DeleteValue(updateStateKey, name, false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error setting update context value {name} to: {value} to type {type}", name, value, typeof(T).Name);
            }
        }

        #endregion
    }
}
