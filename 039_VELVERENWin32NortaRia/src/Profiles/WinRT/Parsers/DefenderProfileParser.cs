/*
 * Turns a Defender profile payload into a DefenderProfileEntity whose settings are kept as the raw
 * strings found in the payload. ParseXml hands the payload to the injected IParserHelper, which
 * yields a key/value dictionary. It then passes that dictionary to GetProfileEntityFromDictionary,
 * which copies thirty-four known keys one by one into their properties. An exception from the
 * helper is logged and rethrown. An exception while copying is logged and swallowed, so ParseXml
 * throws when the helper fails but not when copying fails.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    /// <summary> 
    /// Defender profile parser.
    /// </summary> 
    public class DefenderProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<DefenderProfileParser> logger;

        public DefenderProfileParser(IParserHelper parserHelper, ILogger<DefenderProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Parses the xml.
        /// </summary>
        /// <param name="characteristic">The command setting.</param>
        /// <returns></returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                // The helper is the only place the payload text is interpreted here; any exception
                // it raises is logged below and rethrown unchanged, so the caller still receives
                // the original error.
                var profileSettings = this.parserHelper.GetProfileSettings(characteristic.Payload);
                return this.GetProfileEntityFromDictionary(profileSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to parse defender profile");
                throw;
            }
        }

        /// <summary>
        /// Builds the entity from an already-parsed dictionary without validating or converting
        /// values: each property receives exactly the string stored under its key, e.g.
        /// RealTimeMonitoring = "1" gives RealtimeMonitoring "1".
        /// </summary>
        public BaseProfileEntity GetProfileEntityFromDictionary(
            System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            var defenderProfileEntity = new DefenderProfileEntity();
            // Reused for every lookup; TryGetValue resets it to null on a miss, so a key absent
            // from the dictionary leaves its property null rather than carrying the previous key's
            // value.
            string value;

            try
            {
                // Keys are matched with the dictionary's own comparer, so whether letter case
                // matters depends on how the helper built the dictionary.
                dictionary.TryGetValue("RealTimeMonitoring", out value);
                defenderProfileEntity.RealtimeMonitoring = value;
                dictionary.TryGetValue("FullScanRequired", out value);
                defenderProfileEntity.FullScanRequired = value;
                dictionary.TryGetValue("FullScanScheduleDay", out value);
                defenderProfileEntity.FullScanScheduleDay = value;
                dictionary.TryGetValue("FullScanTime", out value);
                defenderProfileEntity.FullScanTIme = value;
                dictionary.TryGetValue("QuickScanRequired", out value);
                defenderProfileEntity.QuickScanRequired = value;
                dictionary.TryGetValue("QuickScanScheduleDay", out value);
                defenderProfileEntity.QuickScanScheduleDay = value;
                dictionary.TryGetValue("QuickScanTime", out value);
                defenderProfileEntity.QuickScanTIme = value;
                dictionary.TryGetValue("RemediationScanRequired", out value);
                defenderProfileEntity.RemediationScanRequired = value;
                dictionary.TryGetValue("RemediationScanScheduleDay", out value);
                defenderProfileEntity.RemediationScanScheduleDay = value;
                dictionary.TryGetValue("RemediationScanTime", out value);
                defenderProfileEntity.RemediationScanTIme = value;
                dictionary.TryGetValue("UnknownThreatDefaultAction", out value);
                defenderProfileEntity.UnknownThreatDefaultAction = value;
                dictionary.TryGetValue("LowThreatDefaultAction", out value);
                defenderProfileEntity.LowThreatDefaultAction = value;
                dictionary.TryGetValue("ModerateThreatDefaultAction", out value);
                defenderProfileEntity.ModerateThreatDefaultAction = value;
                dictionary.TryGetValue("HighThreatDefaultAction", out value);
                defenderProfileEntity.HighThreatDefaultAction = value;
                dictionary.TryGetValue("SevereThreatDefaultAction", out value);
                defenderProfileEntity.SevereThreatDefaultAction = value;
                dictionary.TryGetValue("ArchiveScanning", out value);
                defenderProfileEntity.ArchiveScanning = value;
                dictionary.TryGetValue("RemovableDriveScanning", out value);
                defenderProfileEntity.RemovableDriveScanning = value;
                dictionary.TryGetValue("EmailScanning", out value);
                defenderProfileEntity.EmailScanning = value;
                dictionary.TryGetValue("UiLockdown", out value);
                defenderProfileEntity.UiLockdown = value;
                dictionary.TryGetValue("ScanAvgCpuLoadFactor", out value);
                defenderProfileEntity.ScanAvgCpuLoadFactor = value;
                dictionary.TryGetValue("QuarantinePurgeItemsAfterDelay", out value);
                defenderProfileEntity.QuarantinePurgeItemsAfterDelay = value;
                dictionary.TryGetValue("ScanOnlyIfIdleEnabled", out value);
                defenderProfileEntity.ScanOnlyIfIdleEnabled = value;
                dictionary.TryGetValue("CatchupFullScan", out value);
                defenderProfileEntity.CatchupFullScan = value;
                dictionary.TryGetValue("CatchupQuickScan", out value);
                defenderProfileEntity.CatchupQuickScan = value;
                dictionary.TryGetValue("BehaviorMonitoring", out value);
                defenderProfileEntity.BehaviorMonitoring = value;
                dictionary.TryGetValue("PrivacyMode", out value);
                defenderProfileEntity.PrivacyMode = value;
                dictionary.TryGetValue("IntrusionPreventionSystem", out value);
                defenderProfileEntity.IntrusionPreventionSystem = value;
                dictionary.TryGetValue("ScanMappedNetworkDrives", out value);
                defenderProfileEntity.ScanMappedNetworkDrives = value;
                dictionary.TryGetValue("SetScanInterval", out value);
                defenderProfileEntity.SetScanInterval = value;
                // ExclusionType and ExclusionTypeValue are read as two independent strings; no
                // pairing between them is checked here.
                dictionary.TryGetValue("ExclusionType", out value);
                defenderProfileEntity.ExclusionType = value;
                dictionary.TryGetValue("ExclusionTypeValue", out value);
                defenderProfileEntity.ExclusionTypeValue = value;
                dictionary.TryGetValue("SetSignatureUpdateInterval", out value);
                defenderProfileEntity.SetSignatureUpdateInterval = value;
                dictionary.TryGetValue("SignatureUpdateScheduleDay", out value);
                defenderProfileEntity.SignatureUpdateScheduleDay = value;
                dictionary.TryGetValue("SignatureUpdateIntervalTime", out value);
                defenderProfileEntity.SignatureUpdateIntervalTime = value;
            }
            catch (Exception exception)
            {
                // Reached for instance when the dictionary itself is null; the error is only
                // logged, and the entity is still returned with whatever properties were set
                // before the failure, possibly none.
                this.logger.LogError(exception, "Unable fetch defender profile.");
            }
            
            return defenderProfileEntity;
        }
    }
}
