/*
 * Tracks apps that are waiting on a system restart and passes reboot requests, cancellations and
 * completions to a reboot handler. It also reads per-app restart settings from a Policy record in
 * the state store. ScanAppsPendingForReboot rebuilds a static map from the operation queue, and
 * GetAppsInstalledOnReboot reads that map later; every instance shares it. When the
 * EnhancedRebootToast hub feature flag is on, the three batch notification methods return true
 * without doing anything. Otherwise they call SystemRebootHandler, or a new SystemReboot if none
 * is set, and log any exception and return false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Deployment.Reboots;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class Reboot
    {

        private readonly IStateStore stateStore;
        private readonly FeatureFlags featureFlags;
        /// <summary>
        /// Keyed by the ManifestId of the recorded context. Because the map is static, the last
        /// scan by any instance replaces what earlier scans stored.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, IOperationContext> RebootStatusMap = new ConcurrentDictionary<Guid, IOperationContext>();

        /// <summary>
        /// One handler serves all instances. While it is null, each call creates its own
        /// SystemReboot.
        /// </summary>
        public static ISystemReboot SystemRebootHandler { get; set; }

        public Reboot(IStateStore stateStore, FeatureFlags featureFlags)
        {
            this.stateStore = stateStore;
            this.featureFlags = featureFlags;
        }

        /// <summary>
        /// Lazily yields the entries whose context does not report PendingState.Reboot when it is
        /// enumerated. These are entries from the last scan that have since left that state or were
        /// never in it. A concurrent scan may add or clear entries during the walk, and
        /// ConcurrentDictionary enumeration tolerates this.
        /// </summary>
        public static IEnumerable<KeyValuePair<Guid, IOperationContext>> GetAppsInstalledOnReboot()
        {
            foreach (var kvp in RebootStatusMap)
            {
                if (kvp.Value.SuspendState != PendingState.Reboot)
                {
                    yield return kvp;
                }
            }
        }

        public int ScanAppsPendingForReboot(IOperationQueue operationQueue)
        {
            Logger.TraceSource.Verbose($"Called");

            var operations = operationQueue.GetOperationContexts().ToList();

            // Clearing first makes the map and the returned count describe only this queue.
            RebootStatusMap.Clear();
            int restartPending = 0;

            foreach (var opCtx in operations)
            {
                if (opCtx.SuspendState == PendingState.Reboot)
                {
                    // If the operation names a related manifest, the dependency with that
                    // ManifestId is recorded instead of the operation itself. When no dependency
                    // matches, FirstOrDefault gives null and nothing is recorded or counted.
                    IOperationContext relatedOperationDmId = !opCtx.RelatedManifestId.IsEmpty()
                        ? opCtx.Dependencies.FirstOrDefault(x => x.ManifestId == opCtx.RelatedManifestId)
                        : opCtx;

                    // TryAdd fails for a ManifestId that is already present, so duplicates count
                    // once. For example, operations A and B that both relate to manifest M give
                    // one entry and a return of 1.
                    if (relatedOperationDmId != null && RebootStatusMap.TryAdd(relatedOperationDmId.ManifestId, relatedOperationDmId))
                    {
                        restartPending++;
                    }
                }
                else
                {
                    // Only contexts that are not pending a reboot are disposed here.
                    opCtx.Dispose();
                }
            }

            return restartPending;
        }


        /// <summary>
        /// Parses RestartOptions.DelayAfter into a TimeSpan and pairs it with the prompt timeout in
        /// minutes. A missing record or value, a bad number or any exception is logged, sets
        /// options to default and returns false.
        /// </summary>
        public bool GetRestartOptions(Guid dmId, out (TimeSpan delayAfter, uint expirationInMinutes) options)
        {
            // Each part must lie in 0..99. TryParse accepts a sign, so "-1" parses but is rejected
            // here. Values above a unit's natural limit pass, and TimeSpan normalizes them:
            // 0:30:00:00 becomes 1.06:00:00.
            bool EnsureRange(int data)
            {
                if (data < 0 || data > 99)
                {
                    Logger.TraceSource.Error($"Data was out of range < 0 || > 99 : {data}.");
                    return false;
                }

                return true;
            }

            try
            {
                if (dmId.IsEmpty())
                {
                    Logger.TraceSource.Error($"Invalid App Id {dmId}.");
                    options = default;
                    return false;
                }

                if (!stateStore.OpenRecord("Policy", dmId.AsString(), true, out var record))
                {
                    Logger.TraceSource.Information($"{dmId} - No Policy Record.");
                    options = default;
                    return false;
                }

                using (record)
                {
                    if (!record.GetValue("RestartOptions.DelayAfter", out string delayAfterString))
                    {
                        Logger.TraceSource.Warning($"{dmId} - Unable to read {"RestartOptions.DelayAfter"} from Policy Record!");
                        options = default;
                        return false;
                    }

                    // Days[:Hours:Minutes:Seconds]
                    // validate string value
                    var partsStrings = delayAfterString.Split(':');
                    // More than four colon-separated parts, such as "1:2:3:4:5", is rejected.
                    if (partsStrings.Length < 1 || partsStrings.Length > 4)
                    {
                        Logger.TraceSource.Error($"{dmId} - Invalid value for RestartOptions '{"RestartOptions.DelayAfter"}': {delayAfterString}");
                        options = default;
                        return false;
                    }

                    int days = 0;
                    int hours = 0;
                    int minutes = 0;
                    int seconds = 0;

                    // An empty value splits into one empty part. It is logged but treated as a
                    // zero delay, so the call still succeeds.
                    if (partsStrings.Length == 1 && partsStrings[0] == string.Empty)
                    {
                        Logger.TraceSource.Error($"{dmId} - Empty deadline. Assuming zero.");
                    }
                    else
                    {
                        if (!int.TryParse(partsStrings[0], out days))
                        {
                            Logger.TraceSource.Error($"{dmId} - Out of range restart options: {delayAfterString}");
                            options = default;
                            return false;
                        }

                        if (partsStrings.Length > 1)
                        {
                            // With more than one part, parts 1 to 3 give hours, minutes and
                            // seconds. For example, "1:02:30:00" yields 1 day, 2 hours, 30 minutes
                            // and 0 seconds.
                            if (!int.TryParse(partsStrings[1], out hours) ||
                                !int.TryParse(partsStrings[2], out minutes) ||
                                !int.TryParse(partsStrings[3], out seconds))
                            {
                                Logger.TraceSource.Error($"{dmId} - Out of range restart options: {delayAfterString}");
                                options = default;
                                return false;
                            }
                        }
                    }

                    // ensure range values for time span
                    if (!EnsureRange(days) || !EnsureRange(hours) || !EnsureRange(minutes) || !EnsureRange(seconds))
                    {
                        options = default;
                        return false;
                    }

                    // A missing SystemPromptTimeout is not an error; it defaults to 300 minutes.
                    if (!record.GetValue("RestartOptions.SystemPromptTimeout", out uint expirationInMinutes))
                    {
                        expirationInMinutes = 300;
                    }

                    options = (new TimeSpan(days, hours, minutes, seconds), expirationInMinutes);
                }

                return true;
            }
            catch (Exception err)
            {
                Logger.TraceSource.Error(err);
                options = default;
                return false;
            }
        }

        /// <summary>
        /// Uses the same record lookup and timeout default as the TimeSpan overload, but returns
        /// DelayAfter unparsed, so no format or range checks run. The two overloads differ only in
        /// the out tuple's element types, so the declared type of the caller's out variable selects
        /// one, and out var would be ambiguous.
        /// </summary>
        public bool GetRestartOptions(Guid dmId, out (string toastPolicyJson, uint expirationInMinutes) options)
        {
            try
            {
                if (dmId.IsEmpty())
                {
                    Logger.TraceSource.Error($"Invalid App Id {dmId}.");
                    options = default;
                    return false;
                }

                if (!stateStore.OpenRecord("Policy", dmId.AsString(), true, out var record))
                {
                    Logger.TraceSource.Information($"{dmId} - No Policy Record.");
                    options = default;
                    return false;
                }

                using (record)
                {
                    if (!record.GetValue("RestartOptions.DelayAfter", out string delayAfterString))
                    {
                        Logger.TraceSource.Warning($"{dmId} - Unable to read {"RestartOptions.DelayAfter"} from Policy Record!");
                        options = default;
                        return false;
                    }

                    if (!record.GetValue("RestartOptions.SystemPromptTimeout", out uint expirationInMinutes))
                    {
                        expirationInMinutes = 300;
                    }

                    options = (delayAfterString, expirationInMinutes);
                }

                return true;
            }
            catch (Exception err)
            {
                Logger.TraceSource.Error(err);
                options = default;
                return false;
            }
        }

        /// <summary>
        /// Wraps one app in an array so single and batch calls go through the same checks.
        /// </summary>
        public bool AppInstalledOnReboot((Guid dmId, string name, uint priorityAction) installedApp)
        {
            return AppsInstalledOnReboot(new[] { installedApp });
        }

        public bool AppsInstalledOnReboot((Guid dmId, string name, uint priorityAction)[] apps)
        {
            // With EnhancedRebootToast on, the handler is never called and success is reported.
            if (featureFlags.IsHubFeatureFlagEnabled("EnhancedRebootToast"))
            {
                Logger.TraceSource.Information($"Bypassing COM call.");
                return true;
            }

            try
            {
                Logger.TraceSource.Information($"Notifying {apps?.Length} apps reboot completed.");

                // Unlike the require and cancel methods, a null or empty batch here counts as
                // failure.
                if (apps == null || apps.Length == 0)
                {
                    Logger.TraceSource.Warning($"No apps provided to notify.");
                    return false;
                }

                // The handler returns no result here, so only an exception makes this method
                // return false.
                var reboot = SystemRebootHandler ?? new SystemReboot();
                reboot.AppsInstalledOnReboot(apps);
                Logger.TraceSource.Information($"AppsRequireReboot AppsInstalledOnReboot succeeded.");

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        public bool AppRequireReboot((Guid dmId, string name, uint priorityAction) rebootRequiredApp, RebootFlags flags, int timeout, DateTime? deadline = null)
        {
            return AppsRequireReboot(new[] { rebootRequiredApp }, flags, timeout, deadline);
        }

        public bool AppsRequireReboot((Guid dmId, string name, uint priorityAction)[] apps, RebootFlags flags, int timeout, DateTime? deadline = null)
        {
            if (featureFlags.IsHubFeatureFlagEnabled("EnhancedRebootToast"))
            {
                Logger.TraceSource.Information($"Bypassing COM call.");
                return true;
            }

            try
            {
                Logger.TraceSource.Information($"Called");
                // Having no apps means there is nothing to request, so this counts as success
                // without calling the handler.
                if (apps == null || apps.Length == 0)
                {
                    return true;
                }

                var reboot = SystemRebootHandler ?? new SystemReboot();
                // Flags and timeout are cast to uint. The deadline becomes a Windows FILETIME
                // through ToFileTime, which converts local time to UTC, and a missing deadline is
                // passed as 0. The handler's boolean decides the result.
                if (reboot.AppsRequireReboot(apps, (uint)flags, (uint)timeout, (ulong)(deadline?.ToFileTime() ?? 0)))
                {
                    Logger.TraceSource.Information($"AppsRequireReboot succeeded");
                    return true;
                }

                Logger.TraceSource.Error($"AppsRequireReboot failed.");
                return false;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        public bool CancelAppReboot((Guid dmId, string name, uint priorityAction) cancelApp, uint reasonCode)
        {
            return CancelAppsReboot(new[] { cancelApp }, reasonCode);
        }

        public bool CancelAppsReboot((Guid dmId, string name, uint priorityAction)[] apps, uint reasonCode)
        {
            if (featureFlags.IsHubFeatureFlagEnabled("EnhancedRebootToast"))
            {
                Logger.TraceSource.Information($"Bypassing COM call.");
                return true;
            }

            try
            {
                Logger.TraceSource.Information($"Called");
                if (apps == null || apps.Length == 0)
                {
                    // As in AppsRequireReboot, an empty batch succeeds without calling the
                    // handler.
                    return true;
                }

                var reboot = SystemRebootHandler ?? new SystemReboot();
                // reasonCode is passed through unchanged, and the handler's boolean decides the
                // result.
                if (reboot.CancelAppsReboot(apps, reasonCode))
                {
                    Logger.TraceSource.Information($"CancelAppsReboot succeeded");
                    return true;
                }

                Logger.TraceSource.Error($"CancelAppsReboot failed.");
                return false;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }
    }
}
