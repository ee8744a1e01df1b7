/*
 * Extension methods on IStateStore that read and write three kinds of persisted data: named values
 * in the "Common" record under the default store name, timestamped flags in the base record, and
 * per-app policy values in a "Policy" record named by the app id. Each method that touches a
 * record opens it, disposes it through a using block, catches every exception, logs through
 * Logger.TraceSource, and reports failure as false or a default value instead of throwing. The
 * higher-level helpers are built from the lower ones: CheckFlag uses GetFlag and ClearFlag, the
 * feature-flag methods use the Common-store getters and setters, and IsPolicySet uses
 * GetPolicyValue. The class holds no state, so calls can be made in any order.
 */
namespace EvviNo.Hub.SfdAgent.Common
{
    using global::EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
    using global::EvviNo.Hub.SfdAgent.Configuration;
    using global::EvviNo.Hub.SfdAgent.Diagnostics;
    using System;
    using System.Globalization;

    /// <summary>
    /// Static and stateless; every member is an extension method, so callers write
    /// store.GetCommonStoreValue(...) and a null store is handled inside each method instead of
    /// throwing at the call site.
    /// </summary>
    public static class IStateStoreExtensions
    {
        /// <summary>
        /// Shared log text for each Common-store method whose record fails to open.
        /// </summary>
        private const string UnableToOpenCommonStore = "Unable to open common store.";

        /// <summary>
        /// Gets a value from the Common state store.
        /// </summary>
        /// <typeparam name="T">type of value to lookup.</typeparam>
        /// <param name="stateStore">Store to lookup value from.</param>
        /// <param name="name">Name of setting.</param>
        /// <param name="value">Value from the store.</param>
        /// <returns>True if successfully retrieved.</returns>
        public static bool GetCommonStoreValue<T>(this IStateStore stateStore, string name, out T value)
        {
            // The same message is logged by the other GetCommonStoreValue overload and by
            // HasCommonStoreValue, so the log alone does not show which of them ran.
            Logger.TraceSource.Information($"Retrieving {name} from common store.");
            // Assigned before the try so the out parameter has a value on every return path,
            // including the exception path.
            value = default(T);

            try
            {
                IStateRecord stateRecord;
                // Short-circuit order matters: a null store is rejected before OpenRecord is
                // called, and the record is opened read-only so a lookup cannot create it.
                if (stateStore == null || !stateStore.OpenRecord("Common", SfdConstants.StoreNames.Default, readOnly: true, out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error(UnableToOpenCommonStore);
                    return false;
                }

                // Disposes the record on every exit from the block, including the early return of
                // true.
                using (stateRecord)
                {
                    // A false result here falls out of the block to the warning and the false
                    // return below.
                    if (stateRecord.GetValue(name, out value))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging the exception, control still reaches the warning below, so a
                // failure produces two log entries.
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            Logger.TraceSource.Warning($"Unable to read {name} from common store.");
            return false;
        }

        /// <summary>
        /// Gets a value from the Common state store.
        /// </summary>
        /// <typeparam name="T">Type of value to lookup.</typeparam>
        /// <param name="stateStore">Store to lookup value from.</param>
        /// <param name="name">Name of setting.</param>
        /// <param name="defaultValue">Optional: Default value if not found.</param>
        /// <returns>Value retrieved.</returns>
        public static T GetCommonStoreValue<T>(this IStateStore stateStore, string name, T defaultValue = default(T))
        {
            // Unlike the out-parameter overload, this one cannot tell a missing value from a
            // stored value equal to defaultValue; HasFeature relies on that by passing false.
            Logger.TraceSource.Information($"Retrieving {name} from common store.");

            try
            {
                IStateRecord stateRecord;
                // Written as the positive form of the other methods' guard, with a failed open
                // logged as a warning rather than an error.
                if (stateStore != null && stateStore.OpenRecord("Common", SfdConstants.StoreNames.Default, readOnly: true, out stateRecord) && stateRecord != null)
                {
                    using (stateRecord)
                    {
                        T value;
                        if (stateRecord.GetValue(name, out value))
                        {
                            return value;
                        }

                        // Reached when GetValue returns false; control then leaves the using block
                        // and falls through to return defaultValue.
                        Logger.TraceSource.Warning($"Common store value {name} not found or read.");
                    }
                }
                else
                {
                    Logger.TraceSource.Warning(UnableToOpenCommonStore);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            // Shared fallback for a missing value, a failed open and any exception.
            return defaultValue;
        }

        /// <summary>
        /// Evalute if Common store contains a value.
        /// </summary>
        /// <param name="stateStore">Store to check value exists.</param>
        /// <param name="name">Name of setting.</param>
        /// <returns>True if value exists.</returns>
        public static bool HasCommonStoreValue(this IStateStore stateStore, string name)
        {
            Logger.TraceSource.Information($"Retrieving {name} from common store.");
            // Starts false, so an exception thrown after the record opens still yields false.
            var found = false;

            try
            {
                IStateRecord stateRecord;
                if (stateStore == null || !stateStore.OpenRecord("Common", SfdConstants.StoreNames.Default, readOnly: true, out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error(UnableToOpenCommonStore);
                    return false;
                }

                using (stateRecord)
                {
                    // HasValue tests presence only, so a stored false or empty value still counts
                    // as existing.
                    found = stateRecord.HasValue(name);
                    Logger.TraceSource.Information($"Common store value {name} exists = {found}");
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception trying to find {name} from the common store: {ex}");
            }

            return found;
        }

        /// <summary>
        /// Sets a value in the Common state store.
        /// </summary>
        /// <typeparam name="T">Type of value used to set value.</typeparam>
        /// <param name="stateStore">Store to set value.</param>
        /// <param name="name">Name of setting.</param>
        /// <param name="value">Value to set.</param>
        /// <returns>True if setting the value succeeds.</returns>
        public static bool SetCommonStoreValue<T>(this IStateStore stateStore, string name, T value)
        {
            Logger.TraceSource.Information($"Setting {name} value in common store.");
            try
            {
                IStateRecord stateRecord;
                // Opened writable with createIfNotExists so the first write creates the Common
                // record.
                if (stateStore == null || !stateStore.OpenRecord("Common", SfdConstants.StoreNames.Default, readOnly: false, createIfNotExists: true, record: out stateRecord))
                {
                    Logger.TraceSource.Error(UnableToOpenCommonStore);
                    return false;
                }

                using (stateRecord)
                {
                    // A false result from SetValue falls through to the warning and the false
                    // return.
                    if (stateRecord.SetValue(name, value))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            Logger.TraceSource.Warning($"Problem setting {name} value in common store.");
            return false;
        }

        public static bool DeleteCommonStoreValue(this IStateStore stateStore, string name)
        {
            Logger.TraceSource.Information($"Deleting {name} from common store.");
            try
            {
                IStateRecord stateRecord;
                // Unlike SetCommonStoreValue, no createIfNotExists argument is passed here.
                if (stateStore == null || !stateStore.OpenRecord("Common", SfdConstants.StoreNames.Default, readOnly: false, out stateRecord))
                {
                    Logger.TraceSource.Error(UnableToOpenCommonStore);
                    return false;
                }

                using (stateRecord)
                {
                    // A false result from DeleteValue leads to the warning and false.
                    if (stateRecord.DeleteValue(name))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            Logger.TraceSource.Warning($"Problem Deleting {name} from common store.");
            return false;
        }

        /// <summary>
        /// Evalutes flags when the stateStore is opened to the base location.
        /// </summary>
        public static bool HasFlag(this IStateStore stateStore, string name)
        {
            try
            {
                IStateRecord stateRecord;
                // Flags live in the base record, not in the Common record used by the value
                // methods.
                if (stateStore == null || !stateStore.OpenBaseRecord(readOnly: true, record: out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error($"Could not lookup flag: {name}. Store does not exists.");
                    return false;
                }

                using (stateRecord)
                {
                    // The flag is read as a string whatever type was stored, since SetFlag writes
                    // timestamps as text.
                    var value = stateRecord.GetValue<string>(name);

                    // True for any non-empty text other than "False" in any case; for example a
                    // timestamp or "0" gives true, while "false" or "" gives false.
                    return !string.IsNullOrEmpty(value) && !value.Equals(false.ToString(), StringComparison.OrdinalIgnoreCase) ? true : false;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        public static bool ShouldPreserveUninstallEvidence(this IStateStore stateStore)
        {
            // True when the "UninstallDebug" flag passes HasFlag's test.
            return stateStore.HasFlag("UninstallDebug");
        }

        /// <summary>
        /// Retrieves the date a flag was created from the state store.
        /// </summary>
        public static bool GetFlag(this IStateStore stateStore, string name, out DateTime createdTime)
        {
            try
            {
                IStateRecord stateRecord;

                // Sentinel time assigned before any return, so callers see it whenever no
                // timestamp could be read.
                createdTime = DateTime.MinValue.ToUniversalTime();
                if (stateStore == null || !stateStore.OpenBaseRecord(readOnly: true, record: out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error($"Could not lookup flag: {name}. Store does not exists.");
                    return false;
                }

                using (stateRecord)
                {
                    // An absent flag returns false and keeps the sentinel time.
                    if (!stateRecord.HasValue(name))
                    {
                        return false;
                    }

                    // When the value cannot be read as a string, it is read as a bool and returned
                    // directly, and the sentinel time is kept.
                    if (!stateRecord.GetValue<string>(name, out var value))
                    {
                        return stateRecord.GetValue<bool>(name);
                    }

                    // Parsing uses the invariant culture, so the "o" strings written by SetFlag
                    // parse the same way under any thread culture.
                    if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out createdTime))
                    {
                        // Resets the out value, since a failed TryParse leaves it set to
                        // DateTime.MinValue.
                        createdTime = DateTime.MinValue.ToUniversalTime();
                        Logger.TraceSource.Warning("DateTime.TryParse Failed: " + value);

                        // Non-date text falls back to bool parsing: "True" returns true and
                        // "False" returns false, with the sentinel time.
                        if (bool.TryParse(value, out var dv))
                        {
                            return dv;
                        }

                        // Then integers are tried: "0" returns false and "5" returns true; any
                        // other text falls through to return true with the sentinel time.
                        if (int.TryParse(value, out var iv))
                        {
                            return iv != 0;
                        }
                    }
                    else
                    {
                        // With DateTimeStyles.None a round-trip string ending in Z is parsed to
                        // local time, so this converts it back to UTC for comparison with
                        // DateTime.UtcNow in CheckFlag.
                        createdTime = createdTime.ToUniversalTime();
                    }

                    // Reached both after a successful date parse and for unparseable text that is
                    // neither bool nor integer.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                // The out parameter must be assigned on the exception path too.
                createdTime = DateTime.MinValue;
                return false;
            }
        }

        /// <summary>
        /// Sets a flag.
        /// </summary>
        public static bool SetFlag(this IStateStore stateStore, string name, bool updateTime = false)
        {
            try
            {
                IStateRecord stateRecord;
                if (stateStore == null || !stateStore.OpenBaseRecord(readOnly: false, record: out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error($"Could not lookup flag: {name}. Store does not exists.");
                    return false;
                }

                using (stateRecord)
                {
                    // Writes only when the flag is absent or updateTime is set, so repeated calls
                    // keep the first creation time that CheckFlag measures timeouts from.
                    if (!stateRecord.HasValue(name) || updateTime)
                    {
                        // Round-trip "o" format with a trailing Z, which GetFlag parses back to
                        // the same UTC instant.
                        var value = DateTime.UtcNow.ToString("o");
                        if (!stateRecord.SetValue(name, value))
                        {
                            Logger.TraceSource.Error("Unable to set value for flag " + name);
                            return false;
                        }

                        Logger.TraceSource.Information($"Set flag: {name} to: {value}");
                    }

                    // Also returned when the flag already existed and nothing was written.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets a flag with a specific date and time.
        /// </summary>
        public static bool SetFlag(this IStateStore stateStore, string name, DateTime createdTime)
        {
            try
            {
                IStateRecord stateRecord;
                if (stateStore == null || !stateStore.OpenBaseRecord(readOnly: false, record: out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error($"Could not lookup flag: {name}. Store does not exists.");
                    return false;
                }

                using (stateRecord)
                {
                    // Always overwrites; the "o" text keeps the value's Kind, so a UTC value gets
                    // a trailing Z while an Unspecified value gets no offset.
                    if (!stateRecord.SetValue(name, createdTime.ToString("o")))
                    {
                        Logger.TraceSource.Error("Unable to set value for flag " + name);
                        return false;
                    }

                    Logger.TraceSource.Information($"Set flag: {name} to: {createdTime:o}");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes a flag in the state store.
        /// </summary>
        public static bool ClearFlag(this IStateStore stateStore, string name)
        {
            try
            {
                IStateRecord stateRecord;
                if (stateStore == null || !stateStore.OpenBaseRecord(readOnly: false, record: out stateRecord) || stateRecord == null)
                {
                    Logger.TraceSource.Error($"Could not lookup flag: {name}. Store does not exists.");
                    return false;
                }

                using (stateRecord)
                {
                    // A missing flag counts as success, so clearing twice returns true both times.
                    if (!stateRecord.HasValue(name))
                    {
                        return true;
                    }

                    // Logged before the delete runs, so the entry appears even if DeleteValue then
                    // fails.
                    Logger.TraceSource.Information("Cleared flag: " + name + ".");

                    return stateRecord.DeleteValue(name);
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks to see if a flag is present in the state store and it's creation time is between test time. Also checks to see if the flag is present.
        /// </summary>
        /// <param name="flagName"></param>
        /// <param name="timeoutSeconds">If -1, does not test the time that the flag exists.</param>
        public static bool CheckFlag(this IStateStore stateStore, string flagName, int timeoutSeconds = -1, bool deleteOnTimeout = true)
        {
            // False also covers flags stored as false or "0", because GetFlag returns the parsed
            // value.
            if (stateStore == null || !stateStore.GetFlag(flagName, out var createdTime))
            {
                return false;
            }

            // For a flag that holds no parseable date, createdTime is the sentinel minimum, so
            // elapsed is very large and any timeout other than -1 has already passed.
            var elapsed = DateTime.UtcNow.Subtract(createdTime).TotalSeconds;
            // Example: timeoutSeconds 60 and a flag set 90 seconds ago give 90 > 60, so the flag
            // is cleared and false returned; with deleteOnTimeout false this check is skipped and
            // true is returned whatever the age.
            if (deleteOnTimeout && (timeoutSeconds != -1) && elapsed > timeoutSeconds)
            {
                stateStore.ClearFlag(flagName);
                return false;
            }

            // The remaining-time figure goes negative when deleteOnTimeout is false and the
            // timeout has passed.
            Logger.TraceSource.Information(timeoutSeconds != -1 ? $"It's been {elapsed} seconds since '{flagName}' flag was set. Timeout in {timeoutSeconds - elapsed} seconds." : $"It's been {elapsed} seconds since '{flagName}' flag was set.");
            return true;
        }

        /// <summary>
        /// Evalutes if a feature flag exists in the common state store.
        /// </summary>
        public static bool HasFeature(this IStateStore stateStore, string name)
        {
            // Reads a bool from the Common record with default false, so a missing, unreadable or
            // false value all give false.
            return stateStore.GetCommonStoreValue(name, false);
        }

        /// <summary>
        /// Toggles a feature flag stored in the common state store.
        /// </summary>
        public static bool SetFeatureFlag(this IStateStore stateStore, string name, bool enable = true)
        {
            // Stores the bool itself, so disabling writes false rather than removing the entry;
            // ClearFeatureFlag removes it.
            if (stateStore.SetCommonStoreValue(name, enable))
            {
                Logger.TraceSource.Information($"Feature flag updated: Flag: {name}, Value: {enable}");
                return true;
            }
            else
            {
                Logger.TraceSource.Error($"Unable to set feature flag. {name}: {enable}");
                return false;
            }
        }

        /// <summary>
        /// Removes a feature flag from the common state store.
        /// </summary>
        public static bool ClearFeatureFlag(this IStateStore stateStore, string name)
        {
            // After removal, HasFeature reads the missing value as false.
            return stateStore.DeleteCommonStoreValue(name);
        }

        public static bool SetPolicyValue<T>(this IStateStore stateStore, SfdConstants.PolicyNames policyName, Guid appId, T value)
        {
            // The enum member's name is used as the value name in the Policy record.
            return SetPolicyValue<T>(stateStore, policyName.ToString(), appId, value);
        }

        public static bool SetPolicyValue<T>(this IStateStore stateStore, string policyName, Guid appId, T value)
        {
            try
            {
                IStateRecord stateRecord;
                // Each app has its own Policy record named by appId.AsString(), created on first
                // write.
                if (stateStore == null || !stateStore.OpenRecord("Policy", appId.AsString(), readOnly: false, createIfNotExists: true, record: out stateRecord))
                {
                    Logger.TraceSource.Error("Unable to open policy store.");
                    return false;
                }

                using (stateRecord)
                {
                    if (stateRecord.SetValue(policyName, value))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            Logger.TraceSource.Warning($"Problem setting policy {policyName}.");
            return false;
        }

        public static T GetPolicyValue<T>(this IStateStore stateStore, SfdConstants.PolicyNames policyName, Guid appId)
        {
            try
            {
                IStateRecord stateRecord;
                // Opened read-only, so reading a policy never creates the app's record.
                if (stateStore != null && stateStore.OpenRecord("Policy", appId.AsString(), readOnly: true, record: out stateRecord) && stateRecord != null)
                {
                    using (stateRecord)
                    {
                        T value;
                        // Looked up by the enum name, matching the key written by the enum
                        // overload of SetPolicyValue.
                        if (stateRecord.GetValue(policyName.ToString(), out value))
                        {
                            return value;
                        }

                        Logger.TraceSource.Warning($"Policy store value {policyName} not found or read.");
                    }
                }
                else
                {
                    Logger.TraceSource.Warning($"Unable to open policy store.");
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            // default(T) on any failure, for example false for bool or null for a reference type.
            return default(T);
        }

        /// <summary>
        /// Evaluates if a policy has been set for the provided appId.
        /// </summary>
        /// <param name="stateStore">The state store to use.</param>
        /// <param name="policyName">A string representation of the policy to check.</param>
        /// <param name="appId">AppId to check.</param>
        /// <returns>bool if the policy is set and enabled, otherwise false.</returns>
        public static bool GetPolicyValue(this IStateStore stateStore, string policyName, Guid appId, out bool enabled)
        {
            // The return value reports whether a value was read, separate from the value in
            // enabled, so a stored false returns true with enabled false.
            enabled = false;
            try
            {
                IStateRecord stateRecord;
                if (stateStore != null && stateStore.OpenRecord("Policy", appId.AsString(), readOnly: true, record: out stateRecord) && stateRecord != null)
                {
                    using (stateRecord)
                    {
                        return stateRecord.GetValue(policyName, out enabled);
                    }
                }

                // Also logged when the store is null or the record cannot be opened, not only when
                // the record lacks the policy.
                Logger.TraceSource.Information("Policy " + policyName + " not configured.");
                return false;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"GetPolicyValue Exception: {ex}");
                return false;
            }
        }

        public static bool IsPolicySet(this IStateStore stateStore, SfdConstants.PolicyNames policyName, Guid appId)
        {
            // True only when a stored bool true is read; a missing policy or any failure gives
            // false.
            return GetPolicyValue<bool>(stateStore, policyName, appId);
        }

        public static bool ClearPolicy(this IStateStore stateStore, SfdConstants.PolicyNames policyName, Guid appId)
        {
            try
            {
                IStateRecord stateRecord;
                // Opened writable with createIfNotExists, so clearing a policy for an app with no
                // record creates an empty one.
                if (stateStore == null || !stateStore.OpenRecord("Policy", appId.AsString(), readOnly: false, createIfNotExists: true, record: out stateRecord))
                {
                    Logger.TraceSource.Error("Unable to open policy store.");
                    return false;
                }

                using (stateRecord)
                {
                    // A false result from DeleteValue falls through to the warning and the false
                    // return.
                    if (stateRecord.DeleteValue(policyName.ToString()))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Exception: {ex}");
            }

            Logger.TraceSource.Warning($"Problem clearing policy {policyName}.");
            return false;
        }
    }
}
