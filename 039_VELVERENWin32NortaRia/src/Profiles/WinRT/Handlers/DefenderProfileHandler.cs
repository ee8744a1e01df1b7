/*
 * Applies a Windows Defender configuration profile to the local machine through an injected
 * Defender configuration service. Three entry points build a DefenderProfileEntity in different
 * ways: from a characteristic, from raw settings fetched by group id, or from JSON in an IPC
 * request. All three then call InstallProfileFromEntity. That method stops if a third-party
 * antivirus is running or Defender cannot be enabled, then runs a fixed sequence of per-setting
 * helpers. Any exception reaches the entry point, which logs it and returns Failure; settings
 * applied before the failing step stay applied.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Windows.SystemAndSecurity.Defender;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Linq;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Implements IProfileHandler for Defender profiles; it holds no mutable state beyond its
    /// injected dependencies, so each install works only from the entity it receives.
    /// </summary>
    public class DefenderProfileHandler : IProfileHandler
    {
        /// <summary>
        /// Turns a characteristic or raw settings text into a profile entity; callers cast the
        /// result to DefenderProfileEntity, so a different entity type throws InvalidCastException,
        /// which those callers catch.
        /// </summary>
        private readonly IParserHelper parserHelper;
        /// <summary>
        /// Used only by the group-id install path, to fetch the raw settings that are then parsed.
        /// </summary>
        private readonly IProfileHelper profileHelper;
        /// <summary>
        /// Receives every Defender setting; all changes to the machine go through this service, and
        /// its checks decide whether an install proceeds at all.
        /// </summary>
        private readonly IWindowsDefenderConfiguration windowsDefenderConfiguration;
        /// <summary>
        /// Records the exception when an install entry point fails, just before it returns a
        /// Failure result.
        /// </summary>
        private readonly ILogger<DefenderProfileHandler> logger;
        
        /// <summary>
        /// Stores the dependencies without null checks, so a missing one only shows up as a
        /// NullReferenceException on first use, which the install entry points catch.
        /// </summary>
        public DefenderProfileHandler(
            IParserHelper parserHelper,
            IProfileHelper profileHelper,
            IWindowsDefenderConfiguration windowsDefenderConfiguration,
            ILogger<DefenderProfileHandler> logger)
        {
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.windowsDefenderConfiguration = windowsDefenderConfiguration;
            this.logger = logger;
        }
        /// <summary>
        /// Resolves the entity from the characteristic and runs the whole install synchronously,
        /// then wraps the result in a completed task. Any exception, including a failed cast or a
        /// null profile field, is logged and becomes a Failure result instead of a faulted task.
        /// </summary>
        public Task<ExecutionResult> InstallProfileAsync(VELVEREN.Win32.Agent.Entity.Profiles.Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                var defenderProfileEntity = (DefenderProfileEntity)parserHelper.GetProfileEntity(characteristic);
                return Task.FromResult(InstallProfileFromEntity(defenderProfileEntity));
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install Defender Profile.");
                return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure });
            }
        }

        /// <summary>
        /// Fetches the raw settings for the group asynchronously, parses them and applies them.
        /// ConfigureAwait(false) lets the rest, including the whole apply sequence, continue on a
        /// thread-pool thread without returning to the caller's context.
        /// </summary>
        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                var rawProfile = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                // The fixed type identifier tells the parser how to read the raw settings; the
                // result is cast just as on the characteristic path.
                var defenderpRrofileEntity = (DefenderProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.antivirus", rawProfile);

                return InstallProfileFromEntity(defenderpRrofileEntity);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install Defender Profile");
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure };
            }
        }

        /// <summary>
        /// Reports Success without calling the configuration service, so removing a profile by
        /// characteristic leaves the applied Defender settings as they are.
        /// </summary>
        public Task<ExecutionResult> UnInstallProfileAsync(VELVEREN.Win32.Agent.Entity.Profiles.Characteristic characteristic)
        {
            return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success });
        }

        /// <summary>
        /// The user-process uninstall path is not supported; callers get a NotSupportedException
        /// instead of an ExecutionResult.
        /// </summary>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        /// <summary>
        /// Maps the helper's boolean to Success or Failure; no Defender setting is changed on this
        /// path.
        /// </summary>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            if (UninstallDefenderProfile())
            {
                return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success });
            }

            return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure });
        }
        
        /// <summary>
        /// Deserializes the entity from the JSON text of the IPC request with Newtonsoft.Json and
        /// applies it. A null RequestObject or malformed JSON throws inside the try, so the caller
        /// gets a logged Failure and not an exception.
        /// </summary>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            try
            {
                var defenderProfileEntity =
                    JsonConvert.DeserializeObject<DefenderProfileEntity>(ipcProfileEntity.RequestObject.ToString());

                return Task.FromResult(InstallProfileFromEntity(defenderProfileEntity));

            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install Defender Profile.");
                return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure });
            }
        }

        /// <summary>
        /// Runs the install pipeline that all three entry points share. Any step that throws, such
        /// as int.Parse on an empty time field or ToLowerInvariant on a null flag, stops every
        /// later step. Calls already made by earlier steps have reached the configuration service
        /// by then.
        /// </summary>
        private ExecutionResult InstallProfileFromEntity(DefenderProfileEntity defenderProfileEntity)
        {
            // A running third-party antivirus ends the install before any setting is touched.
            if (windowsDefenderConfiguration.IsThirdPartyAntiVirusRunning())
            {
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure };
            }

            // Short-circuit: EnableDefender is tried only when Defender is reported disabled, and
            // the install ends with Failure only if that attempt also returns false.
            if (!windowsDefenderConfiguration.IsDefenderEnabled()
                && !windowsDefenderConfiguration.EnableDefender())
            {
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure };
            }

            // Each helper reads its own fields and makes at most the calls its values select; a
            // field holding unrecognised text is skipped silently and is not reported.
            SetSignatureUpdateSchedulerTrigger(defenderProfileEntity);
            DisableRealTimeMonitoring(defenderProfileEntity);
            SetScanInterval(defenderProfileEntity);
            RemediationScheduleDay(defenderProfileEntity);
            UnknownThreatDefaultAction(defenderProfileEntity);
            LowThreatDefaultAction(defenderProfileEntity);
            ModerateThreatDefaultAction(defenderProfileEntity);
            HighThreatDefaultAction(defenderProfileEntity);
            SevereThreatDefaultAction(defenderProfileEntity);
            DisableArchiveScanning(defenderProfileEntity);
            DisableRemovableDriveScanning(defenderProfileEntity);
            DisableEmailScanning(defenderProfileEntity);
            DisableScanningMappedNetworkDrivesForFullScan(defenderProfileEntity);
            ScanOnlyIfIdleEnabled(defenderProfileEntity);
            DisableCatchupFullScan(defenderProfileEntity);
            DisableCatchupQuickScan(defenderProfileEntity);
            DisableBehaviorMonitoring(defenderProfileEntity);
            DisablePrivacyMode(defenderProfileEntity);
            DisableIntrusionPreventionSystem(defenderProfileEntity);
            UiLockdown(defenderProfileEntity);
            // A failed parse leaves 0, and the range check accepts 0. Examples: "50" applies 50;
            // "3" and "200" are skipped; "abc", null and "40000" (beyond the range of short) all
            // parse to 0 and apply 0.
            short.TryParse(defenderProfileEntity.ScanAvgCpuLoadFactor, out short scanAvgCpuLoadFactor);
            if (scanAvgCpuLoadFactor == 0|| (scanAvgCpuLoadFactor >= 5 && scanAvgCpuLoadFactor <= 100))
            {
                windowsDefenderConfiguration.ScanAvgCpuLoadFactor(scanAvgCpuLoadFactor);
            }
            // Makes no exclusion call unless both exclusion fields are non-empty and their
            // pipe-separated lists have equal length.
            ExcludeProfile(defenderProfileEntity);
            // Only a positive parsed delay is applied: "30" applies 30, while "0", "-5" or
            // non-numeric text leaves the purge delay untouched.
            int.TryParse(defenderProfileEntity.QuarantinePurgeItemsAfterDelay, out var quarantinePurgeItemsAfterDelay);
            if (quarantinePurgeItemsAfterDelay > 0)
            {
                windowsDefenderConfiguration.QuarantinePurgeItemsAfterDelay(quarantinePurgeItemsAfterDelay);
            }

            // Success only means no step threw; nothing returned by the per-setting calls is
            // inspected.
            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success };
        }

        /// <summary>
        /// Pairs two pipe-separated lists by position: ExclusionType holds type codes, and
        /// ExclusionTypeValue holds the comma-separated values for the same position. Example:
        /// types "1|2|1" with values "C:\a,C:\b|.tmp|C:\c" give {"1": [C:\a, C:\b, C:\c], "2":
        /// [.tmp]}. If the lists differ in length, nothing is applied.
        /// </summary>
        private void ExcludeProfile(DefenderProfileEntity defenderProfileEntity)
        {
            if (!string.IsNullOrEmpty(defenderProfileEntity.ExclusionType) && !string.IsNullOrEmpty(defenderProfileEntity.ExclusionTypeValue))
            {

                var exlusionTypeArray = defenderProfileEntity.ExclusionType.Split('|');
                var exlusionTypeValueArray = defenderProfileEntity.ExclusionTypeValue.Split('|');
                if (exlusionTypeArray.Length == exlusionTypeValueArray.Length)
                {
                    var consolidatedExclusions = new Dictionary<string, List<string>>();
                    // Repeated type codes merge into one list, so each type goes to the service
                    // once with all its values.
                    for (int i = 0; i < exlusionTypeArray.Length; i++)
                    {
                        if(!consolidatedExclusions.ContainsKey(exlusionTypeArray[i]))
                        {
                            consolidatedExclusions.Add(exlusionTypeArray[i], new List<string>());
                        }
                        // RemoveEmptyEntries drops blanks such as the one in "a,,b". A segment
                        // that is entirely empty still registers its type key with an empty list,
                        // so that type is applied with an empty array.
                        var exclusions = exlusionTypeValueArray[i].Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var exclusion in exclusions)
                        {
                            consolidatedExclusions[exlusionTypeArray[i]].Add(exclusion);
                        }
                    }

                    // Apply sends the types that are present, and Clear then handles the absent
                    // ones. They touch disjoint types, so neither call overrides the other.
                    ApplyExlusions(consolidatedExclusions);
                    ClearExclusions(consolidatedExclusions);
                }


            }
        }

        /// <summary>
        /// For each of the codes "1", "2" and "3" missing from the dictionary, sends an empty array
        /// to the matching exclusion setter. This runs only with fewer than three distinct keys,
        /// and unknown keys still count. So {"1","2","9"} gives Count 3 and leaves process
        /// exclusions untouched, while {"1","2"} sends an empty process list.
        /// </summary>
        private void ClearExclusions(Dictionary<string, List<string>> consolidatedExclusions)
        {
            if (consolidatedExclusions.Count < 3)
            {
                var empty = new string[]{};
                if (!consolidatedExclusions.ContainsKey("1"))
                {
                    windowsDefenderConfiguration.ExclusionPath(empty);
                }

                if (!consolidatedExclusions.ContainsKey("2"))
                {
                    windowsDefenderConfiguration.ExclusionExtension(empty);
                }

                if (!consolidatedExclusions.ContainsKey("3"))
                {
                    windowsDefenderConfiguration.ExclusionProcess(empty);
                }
            }
        }

        /// <summary>
        /// Maps type code "1" to paths, "2" to extensions and "3" to processes; any other code is
        /// skipped without a call. Each list is copied into a new array for the call.
        /// </summary>
        private void ApplyExlusions(Dictionary<string, List<string>> consolidatedExclusions)
        {
            foreach (var exlusionType in consolidatedExclusions)
            {
                switch (exlusionType.Key)
                {
                    case "1":
                        windowsDefenderConfiguration.ExclusionPath(exlusionType.Value.ToArray());
                        break;
                    case "2":
                        windowsDefenderConfiguration.ExclusionExtension(exlusionType.Value.ToArray());
                        break;
                    case "3":
                        windowsDefenderConfiguration.ExclusionProcess(exlusionType.Value.ToArray());
                        break;

                }
            }

        }

        /// <summary>
        /// Passes the flag straight through: "true" locks down and "false" unlocks. Matching
        /// ignores case; any other text makes no call, and a null field throws and fails the whole
        /// install.
        /// </summary>
        private void UiLockdown(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.UiLockdown.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.UiLockdown(true);
                    break;
                case "false":
                    windowsDefenderConfiguration.UiLockdown(false);

                    break;
            }
        }

        /// <summary>
        /// The profile field says whether the feature is on, but the service takes a disable flag,
        /// so the value is inverted: "true" calls with false, and "false" calls with true. Other
        /// text makes no call; null throws.
        /// </summary>
        private void DisableIntrusionPreventionSystem(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.IntrusionPreventionSystem.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableIntrusionPreventionSystem(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableIntrusionPreventionSystem(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted in the same way: profile "true" passes false to the disable setter.
        /// </summary>
        private void DisablePrivacyMode(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.PrivacyMode.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisablePrivacyMode(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisablePrivacyMode(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted: profile "true" keeps behavior monitoring on by passing false.
        /// </summary>
        private void DisableBehaviorMonitoring(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.BehaviorMonitoring.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableBehaviorMonitoring(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableBehaviorMonitoring(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted: profile "true" passes false, so the catch-up quick scan is not disabled.
        /// </summary>
        private void DisableCatchupQuickScan(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.CatchupQuickScan.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableCatchupQuickScan(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableCatchupQuickScan(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted: profile "true" passes false, so the catch-up full scan is not disabled.
        /// </summary>
        private void DisableCatchupFullScan(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.CatchupFullScan.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableCatchupFullScan(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableCatchupFullScan(true);

                    break;
            }
        }

        /// <summary>
        /// Unlike the Disable helpers, this passes the flag through without inverting it.
        /// </summary>
        private void ScanOnlyIfIdleEnabled(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.ScanOnlyIfIdleEnabled.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.ScanOnlyIfIdleEnabled(true);
                    break;
                case "false":
                    windowsDefenderConfiguration.ScanOnlyIfIdleEnabled(false);

                    break;
            }
        }

        /// <summary>
        /// Inverted: a ScanMappedNetworkDrives value of "true" clears the disable flag for scanning
        /// mapped network drives during full scans.
        /// </summary>
        private void DisableScanningMappedNetworkDrivesForFullScan(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.ScanMappedNetworkDrives.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableScanningMappedNetworkDrivesForFullScan(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableScanningMappedNetworkDrivesForFullScan(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted: profile "true" passes false to the email-scanning disable setter.
        /// </summary>
        private void DisableEmailScanning(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.EmailScanning.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableEmailScanning(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableEmailScanning(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted: profile "true" passes false, so removable drives stay in scans.
        /// </summary>
        private void DisableRemovableDriveScanning(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.RemovableDriveScanning.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableRemovableDriveScanning(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableRemovableDriveScanning(true);

                    break;
            }
        }

        /// <summary>
        /// Inverted: profile "true" passes false, so archives stay in scans.
        /// </summary>
        private void DisableArchiveScanning(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.ArchiveScanning.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableArchiveScanning(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableArchiveScanning(true);

                    break;
            }
        }

        /// <summary>
        /// Forwards the code as an integer only for the accepted set 1, 2, 3, 6, 8, 9 and 10,
        /// matched as exact text. "4", " 2", "" or null make no call and leave the action
        /// unchanged. Unlike the boolean helpers, a null value does not throw here.
        /// </summary>
        private void SevereThreatDefaultAction(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.SevereThreatDefaultAction)
            {
                case "1":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(1);
                    break;
                case "2":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(2);

                    break;

                case "3":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(3);
                    break;
                case "6":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(6);
                    break;
                case "8":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(8);
                    break;
                case "9":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(9);
                    break;
                case "10":
                    windowsDefenderConfiguration.SevereThreatDefaultAction(10);
                    break;
            }
        }

        /// <summary>
        /// Same accepted codes and behavior as the severe-level helper, applied to the high-threat
        /// action.
        /// </summary>
        private void HighThreatDefaultAction(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.HighThreatDefaultAction)
            {
                case "1":
                    windowsDefenderConfiguration.HighThreatDefaultAction(1);
                    break;
                case "2":
                    windowsDefenderConfiguration.HighThreatDefaultAction(2);

                    break;

                case "3":
                    windowsDefenderConfiguration.HighThreatDefaultAction(3);
                    break;
                case "6":
                    windowsDefenderConfiguration.HighThreatDefaultAction(6);
                    break;
                case "8":
                    windowsDefenderConfiguration.HighThreatDefaultAction(8);
                    break;
                case "9":
                    windowsDefenderConfiguration.HighThreatDefaultAction(9);
                    break;
                case "10":
                    windowsDefenderConfiguration.HighThreatDefaultAction(10);
                    break;
            }
        }

        /// <summary>
        /// Same accepted codes and behavior as the severe-level helper, applied to the
        /// moderate-threat action.
        /// </summary>
        private void ModerateThreatDefaultAction(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.ModerateThreatDefaultAction)
            {
                case "1":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(1);
                    break;
                case "2":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(2);

                    break;

                case "3":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(3);
                    break;
                case "6":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(6);
                    break;
                case "8":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(8);
                    break;
                case "9":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(9);
                    break;
                case "10":
                    windowsDefenderConfiguration.ModerateThreatDefaultAction(10);
                    break;
            }
        }

        /// <summary>
        /// Same accepted codes and behavior as the severe-level helper, applied to the low-threat
        /// action.
        /// </summary>
        private void LowThreatDefaultAction(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.LowThreatDefaultAction)
            {
                case "1":
                    windowsDefenderConfiguration.LowThreatDefaultAction(1);
                    break;
                case "2":
                    windowsDefenderConfiguration.LowThreatDefaultAction(2);

                    break;

                case "3":
                    windowsDefenderConfiguration.LowThreatDefaultAction(3);
                    break;
                case "6":
                    windowsDefenderConfiguration.LowThreatDefaultAction(6);
                    break;
                case "8":
                    windowsDefenderConfiguration.LowThreatDefaultAction(8);
                    break;
                case "9":
                    windowsDefenderConfiguration.LowThreatDefaultAction(9);
                    break;
                case "10":
                    windowsDefenderConfiguration.LowThreatDefaultAction(10);
                    break;
            }
        }

        /// <summary>
        /// Same accepted codes and behavior as the severe-level helper, applied to the
        /// unknown-threat action.
        /// </summary>
        private void UnknownThreatDefaultAction(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.UnknownThreatDefaultAction)
            {
                case "1":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(1);
                    break;
                case "2":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(2);

                    break;

                case "3":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(3);
                    break;
                case "6":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(6);
                    break;
                case "8":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(8);
                    break;
                case "9":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(9);
                    break;
                case "10":
                    windowsDefenderConfiguration.UnknownThreatDefaultAction(10);
                    break;
            }
        }

        /// <summary>
        /// Acts only when SetScanInterval is "true", ignoring case. If remediation is required, the
        /// day code is shifted up by one before it is sent: "0" sends 1, "3" sends 4, "7" sends 8,
        /// and "-1" sends 0. Other day text makes no day call, but the time is still applied. If
        /// remediation is not required, day 8 is sent and no time is set. A null SetScanInterval or
        /// RemediationScanRequired throws.
        /// </summary>
        private void RemediationScheduleDay(DefenderProfileEntity defenderProfileEntity)
        {
            if (defenderProfileEntity.SetScanInterval.ToLowerInvariant()
                .Equals("true"))
            {
                switch (defenderProfileEntity.RemediationScanRequired.ToLowerInvariant())
                {
                    case "true":
                        switch (defenderProfileEntity.RemediationScanScheduleDay)
                        {
                            case "0":
                                windowsDefenderConfiguration.RemediationScheduleDay(1);
                                break;

                            case "1":
                                windowsDefenderConfiguration.RemediationScheduleDay(2);
                                break;

                            case "2":
                                windowsDefenderConfiguration.RemediationScheduleDay(3);
                                break;

                            case "3":
                                windowsDefenderConfiguration.RemediationScheduleDay(4);
                                break;

                            case "4":
                                windowsDefenderConfiguration.RemediationScheduleDay(5);
                                break;

                            case "5":
                                windowsDefenderConfiguration.RemediationScheduleDay(6);
                                break;

                            case "6":
                                windowsDefenderConfiguration.RemediationScheduleDay(7);
                                break;

                            case "7":
                                windowsDefenderConfiguration.RemediationScheduleDay(8);
                                break;

                            case "-1":
                                windowsDefenderConfiguration.RemediationScheduleDay(0);
                                break;
                        }

                        // The time is in minutes after midnight. An empty value skips it, but
                        // non-numeric text makes int.Parse throw and fails the install.
                        if (!string.IsNullOrEmpty(defenderProfileEntity.RemediationScanTIme))
                        {
                            var minutes = int.Parse(defenderProfileEntity.RemediationScanTIme);
                            windowsDefenderConfiguration.RemediationScheduleTime(ConvertMinutesToDateTime(minutes));
                        }

                        break;
                    case "false":
                        windowsDefenderConfiguration.RemediationScheduleDay(8);
                        break;
                }
            }
        }

        /// <summary>
        /// Reached only through SetScanInterval. The time is parsed before the day is examined, so
        /// an unparsable QuickScanTIme throws even when the day code is unknown. Day codes shift up
        /// by one, as for remediation: "2" sends 3, and "-1" sends 0.
        /// </summary>
        private void SetQuickScanSchedulerTrigger(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.QuickScanRequired.ToLowerInvariant())
            {
                case "true":
                    var minutes = int.Parse(defenderProfileEntity.QuickScanTIme);
                    switch (defenderProfileEntity.QuickScanScheduleDay)
                    {
                        case "0":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(1, ConvertMinutesToDateTime(minutes));
                            break;

                        case "1":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(2, ConvertMinutesToDateTime(minutes));
                            break;

                        case "2":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(3, ConvertMinutesToDateTime(minutes));
                            break;

                        case "3":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(4, ConvertMinutesToDateTime(minutes));
                            break;

                        case "4":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(5, ConvertMinutesToDateTime(minutes));
                            break;

                        case "5":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(6, ConvertMinutesToDateTime(minutes));
                            break;

                        case "6":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(7, ConvertMinutesToDateTime(minutes));
                            break;

                        case "7":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(8, ConvertMinutesToDateTime(minutes));
                            break;

                        case "-1":
                            windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(0, ConvertMinutesToDateTime(minutes));
                            break;
                    }

                    break;
                // When the quick scan is not required, day 8 is sent with the parsed time, so the
                // time field must still hold a valid integer.
                case "false":
                    minutes = int.Parse(defenderProfileEntity.QuickScanTIme);
                    windowsDefenderConfiguration.SetQuickScanSchedulerTrigger(8, ConvertMinutesToDateTime(minutes));

                    break;
            }
        }

        /// <summary>
        /// Mirrors the quick-scan helper for the full scan. It uses the same day shift, and
        /// FullScanTIme must parse even when the full scan is not required.
        /// </summary>
        private void SetFullScanSchedulerTrigger(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.FullScanRequired.ToLowerInvariant())
            {
                case "true":
                    var minutes = int.Parse(defenderProfileEntity.FullScanTIme);
                    switch (defenderProfileEntity.FullScanScheduleDay)
                    {
                        case "0":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(1, ConvertMinutesToDateTime(minutes));
                            break;

                        case "1":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(2, ConvertMinutesToDateTime(minutes));
                            break;

                        case "2":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(3, ConvertMinutesToDateTime(minutes));
                            break;

                        case "3":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(4, ConvertMinutesToDateTime(minutes));
                            break;

                        case "4":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(5, ConvertMinutesToDateTime(minutes));
                            break;

                        case "5":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(6, ConvertMinutesToDateTime(minutes));
                            break;

                        case "6":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(7, ConvertMinutesToDateTime(minutes));
                            break;

                        case "7":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(8, ConvertMinutesToDateTime(minutes));
                            break;

                        case "-1":
                            windowsDefenderConfiguration.SetFullScanSchedulerTrigger(0, ConvertMinutesToDateTime(minutes));
                            break;
                    }

                    break;
                case "false":
                    minutes = int.Parse(defenderProfileEntity.FullScanTIme);
                    windowsDefenderConfiguration.SetFullScanSchedulerTrigger(8, ConvertMinutesToDateTime(minutes));

                    break;
            }
        }

        /// <summary>
        /// The full scan is set up before the quick scan; if the full-scan time fails to parse, the
        /// quick-scan trigger is never set.
        /// </summary>
        private void SetScanInterval(DefenderProfileEntity defenderProfileEntity)
        {
            if (defenderProfileEntity.SetScanInterval.ToLowerInvariant()
                .Equals("true"))
            {
                SetFullScanSchedulerTrigger(defenderProfileEntity);
                SetQuickScanSchedulerTrigger(defenderProfileEntity);
            }
        }

        /// <summary>
        /// Inverted like the other Disable helpers: profile "true" keeps real-time monitoring on by
        /// passing false.
        /// </summary>
        private void DisableRealTimeMonitoring(DefenderProfileEntity defenderProfileEntity)
        {
            switch (defenderProfileEntity.RealtimeMonitoring.ToLowerInvariant())
            {
                case "true":
                    windowsDefenderConfiguration.DisableRealTimeMonitoring(false);
                    break;
                case "false":
                    windowsDefenderConfiguration.DisableRealTimeMonitoring(true);
                    break;
            }
        }

        /// <summary>
        /// Acts only when SetSignatureUpdateInterval is "true", ignoring case. The time is parsed
        /// first, then the day code is shifted up by one: "0" sends 1, "6" sends 7, and "-1" sends
        /// 0. An unrecognised day makes no call; a null flag or an unparsable time throws.
        /// </summary>
        private void SetSignatureUpdateSchedulerTrigger(DefenderProfileEntity defenderProfileEntity)
        {
            if (defenderProfileEntity.SetSignatureUpdateInterval.ToLowerInvariant()
                .Equals("true"))
            {
                var minutes = int.Parse(defenderProfileEntity.SignatureUpdateIntervalTime);
                switch (defenderProfileEntity.SignatureUpdateScheduleDay)
                {
                    case "0":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(1, ConvertMinutesToDateTime(minutes));
                        break;

                    case "1":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(2, ConvertMinutesToDateTime(minutes));
                        break;

                    case "2":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(3, ConvertMinutesToDateTime(minutes));
                        break;

                    case "3":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(4, ConvertMinutesToDateTime(minutes));
                        break;

                    case "4":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(5, ConvertMinutesToDateTime(minutes));
                        break;

                    case "5":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(6, ConvertMinutesToDateTime(minutes));
                        break;

                    case "6":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(7, ConvertMinutesToDateTime(minutes));
                        break;

                    case "7":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(8, ConvertMinutesToDateTime(minutes));
                        break;

                    case "-1":
                        windowsDefenderConfiguration.SetSignatureUpdateSchedulerTrigger(0, ConvertMinutesToDateTime(minutes));
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a local DateTime at today's midnight plus the given minutes, so callers get only
        /// a time of day. Example: 90 gives 01:30 today; 1500 rolls into tomorrow at 01:00; a
        /// negative value lands on an earlier day. The date part depends on when the install runs.
        /// </summary>
        private static DateTime ConvertMinutesToDateTime(int minutes)
        {
            var dateTime = DateTime.Now.Date;
            dateTime = dateTime.AddMinutes(minutes);
            return dateTime;
        }

        /// <summary>
        /// Returns true unconditionally, so the group-id uninstall always reports Success.
        /// </summary>
        private static bool UninstallDefenderProfile()
        {
            return true;
        }
    }
}
