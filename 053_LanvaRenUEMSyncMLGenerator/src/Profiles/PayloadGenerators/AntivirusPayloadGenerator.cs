namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.Xsd;

    /// <summary>
    /// Antivirus Payload Generator
    /// </summary>
    public class AntivirusPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Dictionary mapping setting keys to node names.
        /// </summary>
        private readonly Dictionary<string, string> settingNodeNameMapping = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary mapping threat severity action levels.
        /// </summary>
        private readonly Dictionary<string, int> threatSeverityLevels = new Dictionary<string, int>()
        {
            { ThreatSeverity.Low, 1 },
            { ThreatSeverity.Moderate, 2 },
            { ThreatSeverity.High, 4 },
            { ThreatSeverity.Severe, 5 },
        };

        /// <summary>
        /// Dictionary mapping consolidated exclusion type to node name.
        /// </summary>
        private readonly Dictionary<string, string> consolidatedExclusionMapping = new Dictionary<string, string>()
        {
            { ConsolidatedExclusions.Paths, "ExcludedPaths" },
            { ConsolidatedExclusions.Extensions, "ExcludedExtensions" },
            { ConsolidatedExclusions.Processes, "ExcludedProcesses" },
        };

        /// <summary>
        /// Interface that provides Transaction Ids
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        ///  Gets or sets the command pattern.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Dictionary containing previous version payload Setting.
        /// </summary>
        private Dictionary<string, string> previousVersionSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="AntivirusPayloadGenerator"/> class.
        /// </summary>
        /// <param name="transactionProvider">Transaction Provider Interface</param>
        public AntivirusPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
                // A missing provider is replaced with the default TransactionProvider, so every
                // command still gets an identifier.
                this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Gets a value indicating whether the remove payload generation is cacheable
        /// </summary>
        public bool IsRemovePayloadCacheable => true;

        /// <summary>
        /// Generate Payload
        /// </summary>
        /// <param name="profileContextData">Profile Context Data</param>
        /// <param name="deviceContext">Device Context</param>
        /// <returns>Payload Data</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;
            // Devices below the antivirus-capable model family get an empty payload, so nothing is
            // set and nothing is deleted.
            if (deviceContext.ModelFamily < ModelFamily.AntivirusSupport)
            {
                return string.Empty;
            }

            StringBuilder replaceCommands = new StringBuilder();

            // Populates the mapping dictionary used to map the setting key name to its node name
            this.InitializeSettingNodeNameMapping();

            List<Dictionary<string, string>> payloadList = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x[PayloadConstant.PayloadType] == PayloadType.Antivirus).ToList();
            var previousPayloadSetting = profileContextData.PreviousVersionSettings?.ProfilePayload.FirstOrDefault(x => x[PayloadConstant.PayloadType] == PayloadType.Antivirus);
            // The previous settings are stored before any Get* step runs, because every step reads
            // them to decide on deletes. An empty dictionary is used when there is no earlier
            // version, so no deletes are produced.
            this.previousVersionSettings = previousPayloadSetting ?? new Dictionary<string, string>();
            // Each antivirus payload group is processed in full, and its commands go into one
            // builder. The step order gives the order of the commands in the output.
            foreach (Dictionary<string, string> payloadGroup in payloadList)
            {
                this.GetGenericSettings(payloadGroup, deviceContext, replaceCommands);
                this.GetExclusionSettings(payloadGroup, replaceCommands);
                this.GetScanParameterSettings(payloadGroup, replaceCommands);
                this.GetThreatSeverityDefaultActionSettings(payloadGroup, replaceCommands);
                this.GetSignatureUpdateSettings(payloadGroup, deviceContext, replaceCommands);
            }

            return ProfileBaseCommandProcessor.FormatPayload(replaceCommands.ToString());
        }

        /// <summary>
        /// Generate Payload
        /// </summary>
        /// <param name="profileContextData">Profile Context Data</param>
        /// <param name="deviceContext">Device Context</param>
        /// <returns>Removal Payload Data</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            this.commandPattern = profileContextData.CommandPrefix;
            StringBuilder payloadXml = new StringBuilder();

            // First throws when the profile has no antivirus payload. Install, by contrast,
            // tolerates that and returns an empty payload.
            Dictionary<string, string> payloadGroup = profileContextData.ProfilePayloadSettings.ProfilePayload
                .First(x => x[PayloadConstant.PayloadType] == PayloadType.Antivirus);

            this.AppendRemoveSettings(payloadXml, deviceContext.ModelFamily, payloadGroup);
            this.DeleteExclusionSettings(payloadXml, payloadGroup);
            this.DeleteScanSettings(payloadXml, payloadGroup);
            this.AppendSignatureSettings(payloadXml, deviceContext.ModelFamily, payloadGroup);

            // All removal deletes are wrapped in one Atomic command that has its own transaction
            // identifier.
            string commandString = "<Atomic><CmdID>" + this.GetTransactionIdentifier() + "</CmdID>" + payloadXml + "</Atomic>";
            return ProfileBaseCommandProcessor.FormatPayload(commandString);
        }

        /// <summary>
        /// Get Generic Settings
        /// </summary>
        /// <param name="payload">Payload Settings</param>
        /// <param name="deviceContext">Device Context</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "High complexity will be reduced by_WT_712255")]
        public void GetGenericSettings(Dictionary<string, string> payload, DeviceContext deviceContext, StringBuilder replaceCommands)
        {
            foreach (var item in payload)
            {
                int result;

                switch (item.Key)
                {
                    case AntivirusSetting.CloudBlockLevel:
                        // Every case takes a fresh transaction identifier, even when the predicate
                        // is false and nothing is appended.
                        this.AddNodeXml(() => deviceContext.ModelFamily >= ModelFamily.Universal, this.GetTransactionIdentifier(), item, replaceCommands);
                        break;
                    case AntivirusSetting.CloudExtendedTimeout:
                        if (!int.TryParse(item.Value, out result))
                        {
                            continue;
                        }

                        // Values above 10 are shifted down by 10 before sending, so 10 stays 10
                        // but 15 becomes 5 and 50 becomes 40. A value that is not an integer skips
                        // this setting entirely, so no replace is sent and no delete of an earlier
                        // value either.
                        var outputValue = result <= 10 ? result.ToString() : (result - 10).ToString();
                        this.AddNodeXml(() => deviceContext.ModelFamily >= ModelFamily.Universal, this.GetTransactionIdentifier(), new KeyValuePair<string, string>(item.Key, outputValue), replaceCommands);
                        break;
                    case AntivirusSetting.EnableLowCPUPriority:
                        this.AddNodeXml(() => deviceContext.ModelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport, this.GetTransactionIdentifier(), item, replaceCommands);
                        break;
                    case AntivirusSetting.AllowCloudProtection:
                    case AntivirusSetting.SubmitSamplesConsent:
                    case AntivirusSetting.PUAProtection:
                    case AntivirusSetting.AllowIOAVProtection:
                    case AntivirusSetting.AllowScriptScanning:
                    case AntivirusSetting.AllowOnAccessProtection:
                    case AntivirusSetting.AllowScanningNetworkFiles:
                    case AntivirusSetting.RealTimeScanDirection:
                        this.AddNodeXml(() => true, this.GetTransactionIdentifier(), item, replaceCommands);
                        break;
                    case AntivirusSetting.ScanAvgCpuLoadFactor:
                    case AntivirusSetting.RealTimeMonitoring:
                    case AntivirusSetting.ArchiveScanning:
                    case AntivirusSetting.EmailScanning:
                    case AntivirusSetting.UiLockdown:
                    case AntivirusSetting.BehaviorMonitoring:
                    case AntivirusSetting.IntrusionPreventionSystem:
                    case AntivirusSetting.ScanMappedNetworkDrives:
                    case AntivirusSetting.RemovableDriveScanning:
                    case AntivirusSetting.QuarantinePurgeItemsAfterDelay:
                        // These keys are sent under a different node name taken from
                        // settingNodeNameMapping. The delete for a dropped value uses that mapped
                        // node name, but the previous-version lookup uses the original key.
                        this.AddNodeXml(() => true, this.GetTransactionIdentifier(), item, replaceCommands, this.settingNodeNameMapping[item.Key]);
                        break;
                    case AntivirusSetting.CatchupFullScan:
                    case AntivirusSetting.CatchupQuickScan:
                        AddNodeXml(() => deviceContext.ModelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport, this.GetTransactionIdentifier(), item, replaceCommands, this.settingNodeNameMapping[item.Key]);
                        break;
                    default:
                        // Keys handled elsewhere, or unknown keys, are skipped.
                        continue;
                }
            }
        }

        /// <summary>
        /// Method to generate Exclusion Setting XML
        /// </summary>
        /// <param name="payloadGroup">Payload Group</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void GetExclusionSettings(Dictionary<string, string> payloadGroup, StringBuilder replaceCommands)
        {
            string exclusionTypeValue = payloadGroup.ContainsKey(AntivirusSetting.ExclusionType) ? payloadGroup[AntivirusSetting.ExclusionType] : string.Empty;
            string exclusionValue = payloadGroup.ContainsKey(AntivirusSetting.ExclusionTypeValue) ? payloadGroup[AntivirusSetting.ExclusionTypeValue] : string.Empty;

            if (!string.IsNullOrEmpty(exclusionTypeValue) && !string.IsNullOrEmpty(exclusionValue))
            {
                string[] exclusionTypes = exclusionTypeValue.Split('|');
                string[] exclusionValues = exclusionValue.Split('|');
                // The type list and the value list are matched by position. If their counts
                // differ, nothing is sent for exclusions, not even deletes.
                if (exclusionTypes.Length == exclusionValues.Length)
                {
                    // Consolidate exclusions in dictionary
                    var consolidatedExclusions = this.GetConsolidatedExclusions(exclusionTypes, exclusionValues);

                    // Apply exclusion settings
                    this.ApplyExclusions(consolidatedExclusions, replaceCommands);
                }
            }
            else
            {
                // The new policy has no exclusions, so each list type the previous version set is
                // deleted. Unknown type tokens are ignored.
                this.ApplyDeleteExclusions(replaceCommands);
            }
        }

        /// <summary>
        /// Deletes the previously installed exclusions through XML Nodes
        /// </summary>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void ApplyDeleteExclusions(StringBuilder replaceCommands)
        {
            // The previous type string comes from the previous version under the same
            // ExclusionType key. A blank string means nothing was installed before.
            if (this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.ExclusionType, out string previousExclusionType) &&
                !string.IsNullOrWhiteSpace(previousExclusionType))
            {
                var exclusionType = previousExclusionType.Split('|');
                foreach (var type in exclusionType)
                {
                    if (type == ConsolidatedExclusions.Paths || type == ConsolidatedExclusions.Extensions || type == ConsolidatedExclusions.Processes)
                    {
                        replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, this.consolidatedExclusionMapping[type]));
                    }
                }
            }
        }

        /// <summary>
        /// Populates a dictionary with consolidated exclusions based on exclusion types and corresponding values.
        /// </summary>
        /// <param name="exclusionTypes">Array of exclusion types.</param>
        /// <param name="exclusionTypeValues">Array of corresponding exclusion values.</param>
        private Dictionary<string, List<string>> GetConsolidatedExclusions(string[] exclusionTypes, string[] exclusionTypeValues)
        {
            var consolidatedExclusions = new Dictionary<string, List<string>>();
            for (var i = 0; i < exclusionTypes.Length; i++)
            {
                if (!consolidatedExclusions.ContainsKey(exclusionTypes[i]))
                {
                    consolidatedExclusions.Add(exclusionTypes[i], new List<string>());
                }

                // A type may appear more than once, and its comma lists are merged. For example,
                // types "P|P" with values "a,b|c" give P → [a, b, c]. Empty entries are dropped,
                // so a type can end up with an empty list.
                foreach (var value in exclusionTypeValues[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    consolidatedExclusions[exclusionTypes[i]].Add(value);
                }
            }

            return consolidatedExclusions;
        }

        /// <summary>
        /// Applies exclusion settings based on consolidated exclusions and appends to replace commands.
        /// </summary>
        /// <param name="consolidatedExclusions">Dictionary containing consolidated exclusions.</param>
        /// <param name="replaceCommands">StringBuilder to append exclusion XML nodes.</param>
        private void ApplyExclusions(Dictionary<string, List<string>> consolidatedExclusions, StringBuilder replaceCommands)
        {
            foreach (var consolidatedExclusion in consolidatedExclusions)
            {
                switch (consolidatedExclusion.Key)
                {
                    case ConsolidatedExclusions.Paths:
                    case ConsolidatedExclusions.Extensions:
                    case ConsolidatedExclusions.Processes:
                        this.GetNodeXmlWithStringValue(ProfilePrefix.Antivirus, this.consolidatedExclusionMapping[consolidatedExclusion.Key], consolidatedExclusion.Value.ToArray(), this.GetTransactionIdentifier(), replaceCommands);
                        break;
                    default:
                        break;
                }
            }

            // Fewer than three distinct types means at least one exclusion list is absent from the
            // new policy. Each missing list is deleted only if the previous version's exclusion
            // type string included it.
            if (consolidatedExclusions.Count < 3)
            {
                if (!consolidatedExclusions.ContainsKey(ConsolidatedExclusions.Paths))
                {
                    // The delete uses the same Excluded* node name used when the list is set.
                    this.DeleteMissingExclusion(ConsolidatedExclusions.Paths, replaceCommands);
                }

                if (!consolidatedExclusions.ContainsKey(ConsolidatedExclusions.Extensions))
                {
                    this.DeleteMissingExclusion(ConsolidatedExclusions.Extensions, replaceCommands);
                }

                if (!consolidatedExclusions.ContainsKey(ConsolidatedExclusions.Processes))
                {
                    this.DeleteMissingExclusion(ConsolidatedExclusions.Processes, replaceCommands);
                }
            }
        }

        /// <summary>
        /// Deletes an exclusion list that the previous version set but the new policy omits.
        /// </summary>
        /// <param name="type">Exclusion type</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void DeleteMissingExclusion(string type, StringBuilder replaceCommands)
        {
            if (this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.ExclusionType, out string previousExclusionType) &&
                !string.IsNullOrWhiteSpace(previousExclusionType) &&
                previousExclusionType.Split('|').Contains(type))
            {
                replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, this.consolidatedExclusionMapping[type]));
            }
        }

        /// <summary>
        /// Method to generate Scan Parameter Setting XML
        /// </summary>
        /// <param name="payloadGroup">Payload Group</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void GetScanParameterSettings(Dictionary<string, string> payloadGroup, StringBuilder replaceCommands)
        {
            int fullScan = (int)ScanParameterValue.FullScheduled;
            // A missing key or a value that is not a boolean is treated as false. That leads to
            // the delete branch.
            bool isFullScan = bool.TryParse(payloadGroup.ContainsKey(AntivirusSetting.FullScanRequired) ? payloadGroup[AntivirusSetting.FullScanRequired] : "false", out bool requiresFullScan) && requiresFullScan;
            if (isFullScan)
            {
                // The full-scan marker value is sent first, then the time and the day. An empty or
                // invalid time or day falls through to a delete, but only if the previous version
                // had it set.
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(fullScan, ProfilePrefix.Antivirus + AntivirusSetting.ScanParameter, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, this.GetTransactionIdentifier(), false));
                this.GetNodeXmlWithIntegerValue(ProfilePrefix.Antivirus, AntivirusSetting.FullScanTime, payloadGroup.ContainsKey(AntivirusSetting.FullScanTime) ? payloadGroup[AntivirusSetting.FullScanTime] : string.Empty, this.GetTransactionIdentifier(), replaceCommands, AntivirusSetting.SchduleFullScanTime);
                this.GetNodeXmlWithIntegerValue(ProfilePrefix.Antivirus, AntivirusSetting.FullScanScheduleDay, payloadGroup.ContainsKey(AntivirusSetting.FullScanScheduleDay) ? payloadGroup[AntivirusSetting.FullScanScheduleDay] : string.Empty, this.GetTransactionIdentifier(), replaceCommands, AntivirusSetting.SchduleFullScanDay);
            }
            else
            {
                this.DeleteScanParameters(replaceCommands);
            }

            this.GetQuickScanSettings(payloadGroup, replaceCommands);
        }

        /// <summary>
        /// Delete Scan Parameters
        /// </summary>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void DeleteScanParameters(StringBuilder replaceCommands)
        {
            // The scan parameter is deleted only when the previous version enabled full scan. The
            // time and day deletes are nested under that, so they are skipped if the previous full
            // scan was off.
            if (this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.FullScanRequired, out bool fullScan) &&
                   fullScan)
            {
                replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ScanParameter));
                if (this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.FullScanTime, out int fullScanTime) && fullScanTime != -1)
                {
                    replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.SchduleFullScanTime));
                }

                // The out variable is reused for the day value; -1 means it was not set.
                if (this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.FullScanScheduleDay, out fullScanTime) && fullScanTime != -1)
                {
                    replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.SchduleFullScanDay));
                }
            }
        }

        /// <summary>
        /// Method to generate Quick Scan Setting XML
        /// </summary>
        /// <param name="payloadGroup">Payload Group</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void GetQuickScanSettings(Dictionary<string, string> payloadGroup, StringBuilder replaceCommands)
        {
            bool isQuickScan = bool.TryParse(payloadGroup.ContainsKey(AntivirusSetting.QuickScanRequired) ? payloadGroup[AntivirusSetting.QuickScanRequired] : "false", out bool requiresQuickScan) && requiresQuickScan;
            if (isQuickScan)
            {
                this.GetNodeXmlWithIntegerValue(ProfilePrefix.Antivirus, AntivirusSetting.QuickScanTime, payloadGroup.ContainsKey(AntivirusSetting.QuickScanTime) ? payloadGroup[AntivirusSetting.QuickScanTime] : string.Empty, this.GetTransactionIdentifier(), replaceCommands, AntivirusSetting.ScheduleQuickScanTime);
            }
            else
            {
                // The quick scan time is deleted only when the previous version both enabled quick
                // scan and held a time other than -1.
                if (this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.QuickScanRequired, out bool quickScan) &&
                    quickScan &&
                    this.TryGetValueOfPreviouslyInstalledSetting(AntivirusSetting.QuickScanTime, out int quickScanTime) && quickScanTime != -1)
                {
                    replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ScheduleQuickScanTime));
                }
            }
        }

        /// <summary>
        /// Method to generate Threat Severity Default Action Setting XML
        /// </summary>
        /// <param name="payloadGroup">Payload Group</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void GetThreatSeverityDefaultActionSettings(Dictionary<string, string> payloadGroup, StringBuilder replaceCommands)
        {
            string threatDefaultAction = this.GetThreatSeverityDefaultActionValue(payloadGroup);
            if (!string.IsNullOrWhiteSpace(threatDefaultAction))
            {
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(threatDefaultAction, ProfilePrefix.Antivirus + AntivirusSetting.ThreatSeverityDefaultAction, ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, this.GetTransactionIdentifier()));
            }
            else if (this.previousVersionSettings != null && !string.IsNullOrWhiteSpace(this.GetThreatSeverityDefaultActionValue(this.previousVersionSettings)))
            {
                replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ThreatSeverityDefaultAction));
            }
        }

        /// <summary>
        /// Method to generate Signature Update Setting XML
        /// </summary>
        /// <param name="payloadGroup">Payload Group</param>
        /// <param name="deviceContext">Device Context</param>
        /// <param name="replaceCommands">Replace Command Builder</param>
        private void GetSignatureUpdateSettings(Dictionary<string, string> payloadGroup, DeviceContext deviceContext, StringBuilder replaceCommands)
        {
            this.GetNodeXmlWithIntegerValue(ProfilePrefix.Antivirus, AntivirusSetting.SignatureUpdateInterval, payloadGroup.ContainsKey(AntivirusSetting.SignatureUpdateInterval) ? payloadGroup[AntivirusSetting.SignatureUpdateInterval] : string.Empty, this.GetTransactionIdentifier(), replaceCommands);
            // Signature sources, fallback order and the pre-scan check apply only from this model
            // family up. The update interval is sent for every family.
            if (deviceContext.ModelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport)
            {
                string[] signatureSettings = { AntivirusSetting.SignatureUpdateFileSharesSources, AntivirusSetting.SignatureUpdateFallbackOrder };
                foreach (var setting in signatureSettings)
                {
                    // A missing key passes null, and a present value is split on commas. The parts
                    // are joined with "|" when sent, so "a,b" becomes "a|b".
                    this.GetNodeXmlWithStringValue(ProfilePrefix.Antivirus, setting, payloadGroup.ContainsKey(setting) ? payloadGroup[setting].Split(',') : null, this.GetTransactionIdentifier(), replaceCommands);
                }

                this.GetNodeXmlWithIntegerValue(ProfilePrefix.Antivirus, AntivirusSetting.CheckForSignaturesBeforeRunningScan, payloadGroup.ContainsKey(AntivirusSetting.CheckForSignaturesBeforeRunningScan) ? payloadGroup[AntivirusSetting.CheckForSignaturesBeforeRunningScan] : string.Empty, this.GetTransactionIdentifier(), replaceCommands);
            }
        }

        /// <summary>
        /// Concatenates valid Threat Severity Default Action Levels
        /// </summary>
        /// <param name="payload">Payload Settings</param>
        /// <returns>Threat Default Action Levels</returns>
        private string GetThreatSeverityDefaultActionValue(Dictionary<string, string> payload)
        {
            // Pairs are emitted in the dictionary's key order, and each severity maps to its
            // action key: Low 1, Moderate 2, High 4, Severe 5.
            var threatSettingValues = this.threatSeverityLevels.Keys.ToArray();
            StringBuilder builder = new StringBuilder();
            foreach (var threatSetting in threatSettingValues)
            {
                string threatSettingValue = string.Empty;
                if (payload.ContainsKey(threatSetting))
                {
                    threatSettingValue = payload[threatSetting];
                }

                // Only positive integers count. A missing key, a non-number, zero or a negative
                // value leaves that severity out of the action string.
                if (int.TryParse(threatSettingValue, out int value) && value > 0)
                {
                    int actionKey = this.threatSeverityLevels[threatSetting];
                    // A "|" is placed before every pair except the first. When all four are set
                    // the result is "1=a|2=b|4=c|5=d". When only Low is set it is "1=a".
                    builder.Append(string.Format("{0}{1}={2}", builder.Length > 0 ? "|" : string.Empty, actionKey, value));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Maps a customised node names for the following Antivirus settings:
        /// CatchupFullScan
        /// CatchupQuickScan
        /// ScanAvgCpuLoadFactor
        /// RealTimeMonitoring
        /// ArchiveScanning
        /// EmailScanning
        /// UiLockdown
        /// BehaviorMonitoring
        /// IntrusionPreventionSystem
        /// ScanMappedNetworkDrives
        /// RemovableDriveScanning
        /// QuarantinePurgeItemsAfterDelay
        /// </summary>
        private void InitializeSettingNodeNameMapping()
        {
            this.settingNodeNameMapping.Clear();
            this.settingNodeNameMapping.Add(AntivirusSetting.CatchupFullScan, AntivirusSetting.DisableCatchupFullScan);
            this.settingNodeNameMapping.Add(AntivirusSetting.CatchupQuickScan, AntivirusSetting.DisableCatchupQuickScan);
            this.settingNodeNameMapping.Add(AntivirusSetting.ScanAvgCpuLoadFactor, AntivirusSetting.AvgCPULoadFactor);
            this.settingNodeNameMapping.Add(AntivirusSetting.RealTimeMonitoring, AntivirusSetting.AllowRealtimeMonitoring);
            this.settingNodeNameMapping.Add(AntivirusSetting.ArchiveScanning, AntivirusSetting.AllowArchiveScanning);
            this.settingNodeNameMapping.Add(AntivirusSetting.EmailScanning, AntivirusSetting.AllowEmailScanning);
            this.settingNodeNameMapping.Add(AntivirusSetting.UiLockdown, AntivirusSetting.AllowUserUIAccess);
            this.settingNodeNameMapping.Add(AntivirusSetting.BehaviorMonitoring, AntivirusSetting.AllowBehaviorMonitoring);
            this.settingNodeNameMapping.Add(AntivirusSetting.IntrusionPreventionSystem, AntivirusSetting.AllowIntrusionPreventionSystem);
            this.settingNodeNameMapping.Add(AntivirusSetting.ScanMappedNetworkDrives, AntivirusSetting.AllowFullScanOnMappedNetworkDrives);
            this.settingNodeNameMapping.Add(AntivirusSetting.RemovableDriveScanning, AntivirusSetting.AllowFullScanRemovableDriveScanning);
            this.settingNodeNameMapping.Add(AntivirusSetting.QuarantinePurgeItemsAfterDelay, AntivirusSetting.DaysToRetainCleanedMalware);
        }

        /// <summary>
        /// Generates and then appends an XML Node with an Integer Profile Setting
        /// </summary>
        /// <param name="predicate">Must return true for the node to be appended to the replaceCommands string variable</param>
        /// <param name="transactionIdentifier">The SyncML Transaction ID to be applied to the SyncML node</param>
        /// <param name="setting">The KeyValue Pair setting that is then evaluated within the function</param>
        /// <param name="replaceCommands">A pointer to the string variable that contains all the commands that get applied to the SyncML files</param>
        /// <param name="nodeName">The current node name of the particular setting</param>
        private void AddNodeXml(
            Func<bool> predicate,
            string transactionIdentifier,
            KeyValuePair<string, string> setting,
            StringBuilder replaceCommands,
            string nodeName = null)
        {
            if (predicate())
            {
                this.GetNodeXmlWithIntegerValue(ProfilePrefix.Antivirus, setting.Key, setting.Value, transactionIdentifier, replaceCommands, nodeName);
            }
        }

        /// <summary>
        /// Generates and then appends an XML Node with a String value
        /// </summary>
        /// <param name="profilePrefix">The node prefix before the setting name</param>
        /// <param name="settingName">A key value that is mapped to a node name if a custom node name is not specified</param>
        /// <param name="values">The array of string values that are to be separated by a specified delimiter</param>
        /// <param name="identifier">The SyncML Transaction ID to be applied to the SyncML node</param>
        /// <param name="replaceCommands">A pointer to the string variable that contains all the commands that get applied to the SyncML files</param>
        /// <param name="nodeName">The current node name of the particular setting</param>
        private void GetNodeXmlWithStringValue(
            string profilePrefix,
            string settingName,
            string[] values,
            string identifier,
            StringBuilder replaceCommands,
            string nodeName = null)
        {
            // The previous-version lookup always uses settingName, while the node that is replaced
            // or deleted uses the custom name when one is given.
            string nameOfNode = string.IsNullOrWhiteSpace(nodeName) ? settingName : nodeName;
            // An empty first element counts as no value even when more elements follow.
            if (values != null &&
                values.Length > 0 &&
                !string.IsNullOrEmpty(values[0]))
            {
                string settingValue = string.Join("|", values);
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(settingValue, profilePrefix + nameOfNode, ProfileBaseCommandProcessor.MetaDataTypeEnum.String, false, identifier));
            }
            else
            {
                // Deletes happen only when the previous version held a non-blank value, so a
                // setting that never existed gets no command.
                if (this.TryGetValueOfPreviouslyInstalledSetting(settingName, out string settingValue) && !string.IsNullOrWhiteSpace(settingValue))
                {
                    replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, identifier, ProfilePrefix.Antivirus, nameOfNode));
                }
            }
        }

        /// <summary>
        /// Wrapper method for the Get Node (Component) method that takes a string setting value as a parameter
        /// </summary>
        /// <param name="profilePrefix">The node prefix before the setting name</param>
        /// <param name="settingName">A key value that is mapped to a node name if a custom node name is not specified</param>
        /// <param name="entityValue">The setting value retrieved from the payload dictionary</param>
        /// <param name="identifier">The SyncML Transaction ID to be applied to the SyncML node</param>
        /// <param name="replaceCommands">A pointer to the string variable that contains all the commands that get applied to the SyncML files</param>
        /// <param name="nodeName">The current node name of the particular setting</param>
        private void GetNodeXmlWithIntegerValue(
            string profilePrefix,
            string settingName,
            string entityValue,
            string identifier,
            StringBuilder replaceCommands,
            string nodeName = null)
        {
            var settingValue = entityValue;

            // License mgmt will change it to True/False anytime, so have to convert it to 1/0
            if (entityValue.ToLowerInvariant().Equals("true"))
            {
                settingValue = "1";
            }
            else if (entityValue.ToLowerInvariant().Equals("false"))
            {
                settingValue = "0";
            }

            this.GetNodeXmlIntegerValue(profilePrefix, settingName, settingValue, identifier, replaceCommands, nodeName);
        }

        /// <summary>
        /// Generates and then appends an XML Node with an Integer value
        /// </summary>
        /// <param name="profilePrefix">The node prefix before the setting name</param>
        /// <param name="settingName">A key value that is mapped to a node name if a custom node name is not specified</param>
        /// <param name="settingValue">The setting value retrieved from the payload dictionary</param>
        /// <param name="identifier">The SyncML Transaction ID to be applied to the SyncML node</param>
        /// <param name="replaceCommands">A pointer to the string variable that contains all the commands that get applied to the SyncML files</param>
        /// <param name="nodeName">The current node name of the particular setting</param>
        private void GetNodeXmlIntegerValue(
           string profilePrefix,
           string settingName,
           string settingValue,
           string identifier,
           StringBuilder replaceCommands,
           string nodeName = null)
        {
            string nameOfNode = string.IsNullOrWhiteSpace(nodeName) ? settingName : nodeName;
            // -1 means not configured. Both it and a non-integer fall through to the delete check,
            // so an explicit -1 clears a previously set value.
            if (int.TryParse(settingValue, out int value) && value != -1)
            {
                replaceCommands.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializer(value, profilePrefix + nameOfNode, ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer, identifier, false));
            }
            else if (this.TryGetValueOfPreviouslyInstalledSetting(settingName, out int previousValue) && previousValue != -1)
            {
                replaceCommands.Append(string.Format(SyncMlLiterals.DeleteCmd, identifier, ProfilePrefix.Antivirus, nameOfNode));
            }
        }

        /// <summary>
        /// Checks the previous version setting, with the corresponding key and extracts the value
        /// </summary>
        /// <param name="settingKey">The key of the setting to be searched</param>
        /// <param name="previousOutValue">The integer out value that is parsed from the previous version setting</param>
        /// <returns>A boolean that tells if the TryParse condition was a success or not</returns>
        private bool TryGetValueOfPreviouslyInstalledSetting(string settingKey, out int previousOutValue)
        {
            previousOutValue = -1;
            // This overload reads previousVersionSettings without a null check, so it relies on
            // that field having been assigned by GenerateInstallPayload.
            return this.previousVersionSettings.TryGetValue(settingKey, out var previousSettingString) && int.TryParse(previousSettingString, out previousOutValue);
        }

        /// <summary>
        /// Checks the previous version setting, with the corresponding key and extracts the value
        /// </summary>
        /// <param name="settingKey">The key of the setting to be searched</param>
        /// <param name="previousOutValue">The boolean out value that is parsed from the previous version setting</param>
        /// <returns>A boolean that tells if the TryParse condition was a success or not</returns>
        private bool TryGetValueOfPreviouslyInstalledSetting(string settingKey, out bool previousOutValue)
        {
            previousOutValue = false;
            if (this.previousVersionSettings?.Any() == true)
            {
                // Find returns a default pair when the key is missing. Its null value makes
                // bool.TryParse fail, so the result is false.
                return bool.TryParse(this.previousVersionSettings.ToList().Find(x => x.Key.Equals(settingKey)).Value, out previousOutValue);
            }

            return false;
        }

        /// <summary>
        /// Checks the previous version setting, with the corresponding key and extracts the value
        /// </summary>
        /// <param name="settingKey">The key of the setting to be searched from previous payload</param>
        /// <param name="previousOutValue">The string out value that is parsed from the previous version setting</param>
        /// <returns>A boolean that tells if the TryParse condition was a success or not</returns>
        private bool TryGetValueOfPreviouslyInstalledSetting(string settingKey, out string previousOutValue)
        {
            previousOutValue = string.Empty;
            // An empty previous dictionary returns false before the lookup. previousOutValue then
            // stays string.Empty, but on a missed lookup TryGetValue sets it to null.
            return this.previousVersionSettings?.Any() == true && this.previousVersionSettings.TryGetValue(settingKey, out previousOutValue);
        }

        /// <summary>
        /// Combines the boilerplate CmdID with the command prefix if one is specified
        /// </summary>
        /// <returns>An complete CmdID that combines the guid with the constant command prefix</returns>
        private string GetTransactionIdentifier()
        {
            // With a prefix, the identifier becomes "prefix.id". Without one, it is the provider's
            // identifier alone.
            if (!string.IsNullOrEmpty(this.commandPattern))
            {
                return $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
            }

            return this.transactionProvider.GetTransactionIdentifier;
        }

        /// <summary>
        /// Convert True/False value to Int
        /// </summary>
        /// <param name="settingValue">Setting Value Value</param>
        /// <returns>Setting value Integer</returns>
        private string ConvertBoolToInt(string settingValue)
        {
            if (!string.IsNullOrEmpty(settingValue))
            {
                // License mgmt will change it to True/False anytime, so have to convert it to 1/0
                var settingValueInt = settingValue;
                if (settingValue.ToLowerInvariant().Equals("false"))
                {
                    settingValueInt = "0";
                }
                else if (settingValue.ToLowerInvariant().Equals("true"))
                {
                    settingValueInt = "1";
                }

                return settingValueInt;
            }

            // A null or empty value is returned unchanged, so IsSettingNotEmpty rejects it
            // afterwards.
            return settingValue;
        }

        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "High complexity will be reduced by_WT_712255")]
        private void AppendRemoveSettings(StringBuilder payloadXml, ModelFamily modelFamily, Dictionary<string, string> payloadGroup)
        {
            foreach (var setting in payloadGroup)
            {
                string key = setting.Key;
                switch (key)
                {
                    case AntivirusSetting.CloudBlockLevel:
                    case AntivirusSetting.CloudExtendedTimeout:
                        // CloudExtendedTimeout is deleted under its own key, even though install
                        // shifted its value. Any integer other than -1 triggers the delete.
                        if (modelFamily >= ModelFamily.Universal)
                        {
                            this.AppendSyncMlRemoalSetting(key, setting.Value, payloadXml);
                        }

                        break;
                    case AntivirusSetting.EnableLowCPUPriority:
                        if (modelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport)
                        {
                            this.AppendSyncMlRemoalIntSetting(key, setting.Value, payloadXml);
                        }

                        break;
                    case AntivirusSetting.CatchupFullScan:
                        if (modelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport)
                        {
                            this.AppendSyncMlRemoalIntSetting(
                                AntivirusSetting.DisableCatchupFullScan,
                                setting.Value,
                                payloadXml);
                        }

                        break;
                    case AntivirusSetting.CatchupQuickScan:
                        if (modelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport)
                        {
                            this.AppendSyncMlRemoalIntSetting(AntivirusSetting.DisableCatchupQuickScan, setting.Value, payloadXml);
                        }

                        break;
                    case AntivirusSetting.AllowCloudProtection:
                    case AntivirusSetting.SubmitSamplesConsent:
                    case AntivirusSetting.PUAProtection:
                    case AntivirusSetting.AllowIOAVProtection:
                    case AntivirusSetting.AllowScriptScanning:
                    case AntivirusSetting.AllowOnAccessProtection:
                    case AntivirusSetting.AllowScanningNetworkFiles:
                    case AntivirusSetting.RealTimeScanDirection:
                        this.AppendSyncMlRemoalIntSetting(key, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.ScanAvgCpuLoadFactor:
                        this.AppendSyncMlRemoalSetting(AntivirusSetting.AvgCPULoadFactor, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.RealTimeMonitoring:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowRealtimeMonitoring, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.ArchiveScanning:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowArchiveScanning, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.EmailScanning:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowEmailScanning, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.UiLockdown:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowUserUIAccess, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.BehaviorMonitoring:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowBehaviorMonitoring, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.IntrusionPreventionSystem:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowIntrusionPreventionSystem, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.ScanMappedNetworkDrives:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowFullScanOnMappedNetworkDrives, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.RemovableDriveScanning:
                        this.AppendSyncMlRemoalIntSetting(AntivirusSetting.AllowFullScanRemovableDriveScanning, setting.Value, payloadXml);
                        break;
                    case AntivirusSetting.QuarantinePurgeItemsAfterDelay:
                        this.AppendSyncMlRemoalSetting(AntivirusSetting.DaysToRetainCleanedMalware, setting.Value, payloadXml);
                        break;
                }
            }
        }

        /// <summary>
        /// Delete Exclusion Settings
        /// </summary>
        /// <param name="payloadXml">Payload XML</param>
        /// <param name="payloadGroup">Payload Group</param>
        private void DeleteExclusionSettings(StringBuilder payloadXml, Dictionary<string, string> payloadGroup)
        {
            if (payloadGroup.ContainsKey(AntivirusSetting.ExclusionType) &&
                !string.IsNullOrWhiteSpace(payloadGroup[AntivirusSetting.ExclusionType]) &&
                payloadGroup.ContainsKey(AntivirusSetting.ExclusionTypeValue) &&
                    !string.IsNullOrWhiteSpace(payloadGroup[AntivirusSetting.ExclusionTypeValue]))
            {
                // Distinct keeps a repeated type from producing duplicate delete commands.
                var exclusionTypes = payloadGroup[AntivirusSetting.ExclusionType].Split('|').Distinct();
                foreach (var exclusionType in exclusionTypes)
                {
                    switch (exclusionType)
                    {
                        case ConsolidatedExclusions.Paths:
                            payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ExcludedPaths));
                            break;
                        case ConsolidatedExclusions.Extensions:
                            payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ExcludedExtensions));
                            break;
                        case ConsolidatedExclusions.Processes:
                            payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ExcludedProcesses));
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Delete Scan Settings
        /// </summary>
        /// <param name="payloadXml">Payload XML</param>
        /// <param name="payloadGroup">Payload Group</param>
        private void DeleteScanSettings(StringBuilder payloadXml, Dictionary<string, string> payloadGroup)
        {
            // The time and day deletes are sent only when full scan was enabled, mirroring
            // install, where they were written only in that case.
            if (payloadGroup.ContainsKey(AntivirusSetting.FullScanRequired) &&
                bool.TryParse(payloadGroup[AntivirusSetting.FullScanRequired], out bool fullSan) &&
                    fullSan)
            {
                payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ScanParameter));

                if (payloadGroup.ContainsKey(AntivirusSetting.FullScanTime) &&
                    !string.IsNullOrWhiteSpace(payloadGroup[AntivirusSetting.FullScanTime]) &&
                    int.TryParse(payloadGroup[AntivirusSetting.FullScanTime], out int fullScanTime) && fullScanTime != -1)
                {
                    payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.SchduleFullScanTime));
                }

                if (payloadGroup.ContainsKey(AntivirusSetting.FullScanScheduleDay) &&
                    !string.IsNullOrWhiteSpace(payloadGroup[AntivirusSetting.FullScanScheduleDay]) &&
                    int.TryParse(payloadGroup[AntivirusSetting.FullScanScheduleDay], out fullScanTime) && fullScanTime != -1)
                {
                    payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.SchduleFullScanDay));
                }
            }

            if (payloadGroup.ContainsKey(AntivirusSetting.QuickScanRequired) &&
                bool.TryParse(payloadGroup[AntivirusSetting.QuickScanRequired], out bool quickScan) &&
                    quickScan &&
                    payloadGroup.ContainsKey(AntivirusSetting.QuickScanTime) &&
                    !string.IsNullOrWhiteSpace(payloadGroup[AntivirusSetting.QuickScanTime]) &&
                    int.TryParse(payloadGroup[AntivirusSetting.QuickScanTime], out int quickScanTime) && quickScanTime != -1)
            {
                payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ScheduleQuickScanTime));
            }
        }

        /// <summary>
        /// Append Signature Settings Remove
        /// </summary>
        /// <param name="payloadXml">Payload XML</param>
        /// <param name="modelFamily">Model Family</param>
        /// <param name="payloadGroup">Payload Group</param>
        private void AppendSignatureSettings(StringBuilder payloadXml, ModelFamily modelFamily, Dictionary<string, string> payloadGroup)
        {
            if (payloadGroup.ContainsKey(AntivirusSetting.SignatureUpdateInterval) &&
                    int.TryParse(payloadGroup[AntivirusSetting.SignatureUpdateInterval], out int signatureUpdateInterval) && signatureUpdateInterval != -1)
            {
                payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.SignatureUpdateInterval));
            }

            if (modelFamily >= ModelFamily.AntivirusScanCPUPriorityLevelSupport)
            {
                string[] signatureSettings = { AntivirusSetting.SignatureUpdateFileSharesSources, AntivirusSetting.SignatureUpdateFallbackOrder };
                foreach (var setting in signatureSettings)
                {
                    if (payloadGroup.ContainsKey(setting) &&
                        !string.IsNullOrWhiteSpace(payloadGroup[setting]))
                    {
                        payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, setting));
                    }
                }

                if (payloadGroup.ContainsKey(AntivirusSetting.CheckForSignaturesBeforeRunningScan) &&
                    int.TryParse(payloadGroup[AntivirusSetting.CheckForSignaturesBeforeRunningScan], out signatureUpdateInterval) && signatureUpdateInterval != -1)
                {
                    payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.CheckForSignaturesBeforeRunningScan));
                }
            }

            // The action node is deleted only if the policy being removed would have produced a
            // non-empty action string.
            if (!string.IsNullOrWhiteSpace(this.GetThreatSeverityDefaultActionValue(payloadGroup)))
            {
                payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, AntivirusSetting.ThreatSeverityDefaultAction));
            }
        }

        /// <summary>
        /// Checks if the setting's value from the payload is not empty and not equal to -1
        /// </summary>
        /// <param name="settingValue">Value of the setting that is from the payload dictionary</param>
        /// <returns>True if the value from the setting is not empty and not equal to -1 whcih indicates default value</returns>
        private bool IsSettingNotEmpty(string settingValue)
        {
            // Only integers count, so "true" or "false" must go through ConvertBoolToInt first.
            // Otherwise such values never produce a delete.
            return !string.IsNullOrWhiteSpace(settingValue) && int.TryParse(settingValue, out int value) && value != -1;
        }

        /// <summary>
        /// Appends a delete node to the payloadXml based on a string value
        /// </summary>
        /// <param name="key">The key that is created to to be used as part of the profile setting path</param>
        /// <param name="value">The value that is checked to see if the node/setting should be deleted</param>
        /// <param name="payloadXml">A pointer to the payloadXml that contains delete commands for existing settings</param>
        private void AppendSyncMlRemoalSetting(string key, string value, StringBuilder payloadXml)
        {
            if (this.IsSettingNotEmpty(value))
            {
                payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, key));
            }
        }

        /// <summary>
        /// A wrapper function around AppendSyncMlRemoval that first converts a value that can either be a completely empty string, 'true' or 'false'
        /// </summary>
        /// <param name="key">The key that is created to to be used as part of the profile setting path</param>
        /// <param name="value">The value that is checked to see if the node/setting should be deleted</param>
        /// <param name="payloadXml">A pointer to the payloadXml that contains delete commands for existing settings</param>
        private void AppendSyncMlRemoalIntSetting(string key, string value, StringBuilder payloadXml)
        {
            // Booleans become "1" or "0", so an enabled or disabled flag both trigger a delete.
            // Only an empty value or -1 suppresses it.
            var settingValue = this.ConvertBoolToInt(value);
            if (this.IsSettingNotEmpty(settingValue))
            {
                payloadXml.Append(string.Format(SyncMlLiterals.DeleteCmd, this.GetTransactionIdentifier(), ProfilePrefix.Antivirus, key));
            }
        }
    }
}
