using System;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    /// <summary>
    /// Defines the windows defender settings that can be applied to the device.
    /// </summary>
    public class WindowsDefender : IWindowsDefender, IReportToConsole
    {
        /// <summary>
        /// Allow datagram processing on Windows Server editions
        /// </summary>
        public bool AllowDatagramProcessingOnWinServer { get; set; }

        /// <summary>
        /// Allow Network Protection to work on Down-Level OS versions
        /// </summary>
        public bool AllowNetworkProtectionDownLevel { get; set; }

        /// <summary>
        /// Allow network protection on Windows Server editions
        /// </summary>
        public bool AllowNetworkProtectionOnWinServer { get; set; }

        /// <summary>
        /// Allow switching to asynchronous inspection where appropriate
        /// </summary>
        public bool AllowSwitchToAsyncInspection { get; set; }


        /// <summary>
        /// Defines list of exempted ASR-rules. Only these ASR-rules, existing in the ASRRules parameter, will be skipped over.
        /// </summary>
        /// <remarks>
        /// Value Type: REGISTRY and MDM []
        /// </remarks>
        public string[] AttackSurfaceReductionOnlyExclusions { get; set; }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 2 of ASRRules_Ids.
        /// </summary>
        /// <remarks>
        /// Value Type: REGISTRY and MDM []
        /// </remarks>
        public byte[] AttackSurfaceReductionRules_Actions { get; set; }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 1 of ASRRules_Ids.
        /// </summary>
        /// <remarks>
        /// Value Type: REGISTRY and MDM []
        /// </remarks>
        public string[] AttackSurfaceReductionRules_Ids { get; set; }

        public bool CheckForSignaturesBeforeRunningScan { get; set; }

        /// <summary>
        /// Defaults to 0 as a plain byte. Any value from 0 to 255 is accepted without a range
        /// check.
        /// </summary>
        public byte CloudBlockLevel { get; set; }

        public uint CloudExtendedTimeout { get; set; }

        /// <summary>
        /// Null until assigned. Nothing here fills it from the machine.
        /// </summary>
        public string ComputerID { get; set; }

        /// <summary>
        /// Apps listed here are allowlisted to make changes to protected folders.
        /// </summary>
        /// <remarks>
        /// Value Type: MDM string[]
        /// </remarks>
        public string[] ControlledFolderAccessAllowedApplications { get; set; }

        /// <remarks>
        /// Value Type: MDM string[]
        /// </remarks>
        public string[] ControlledFolderAccessProtectedFolders { get; set; }

        /// <summary>
        /// Define the channel for definition updates. By default the channel is set to 0 which is "Not Configured" see https://learn.microsoft.com/en-us/mem/configmgr/protect/deploy-use/endpoint-protection/software-updates
        /// </summary>
        public byte DefinitionUpdatesChannel { get; set; }

        public bool DisableArchiveScanning { get; set; }

        public bool DisableAutoExclusions { get; set; }

        public bool DisableBehaviorMonitoring { get; set; }

        public bool DisableBlockAtFirstSeen { get; set; }

        public bool DisableCatchupFullScan { get; set; }

        public bool DisableCatchupQuickScan { get; set; }

        /// <summary>
        /// Disables CPU throttling on idle scans.
        /// </summary>
        public bool DisableCpuThrottleOnIdleScans { get; set; }

        /// <summary>
        /// Specifies whether to disable UDP connection inspection, including protocol processing upon receipt of an initial datagram.
        /// </summary>
        public bool DisableDatagramProcessing { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of DNS traffic transported over the TCP protocol.
        /// </summary>
        public bool DisableDnsOverTcpParsing { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of DNS traffic transported over the UDP protocol.
        /// </summary>
        public bool DisableDnsParsing { get; set; }

        public bool DisableEmailScanning { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of FTP traffic.
        /// </summary>
        public bool DisableFtpParsing { get; set; }

        /// <summary>
        /// If this option is set the computer won't receive engine updates before the engines updates for all the rings are set. 
        /// </summary>
        public bool DisableGradualRelease { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of processing HTTP traffic. 
        /// </summary>
        public bool DisableHttpParsing { get; set; }

        public bool DisableInboundConnectionFiltering { get; set; }

        public bool DisableIOAVProtection { get; set; }

        /// <summary>
        /// Disable network protection performance telemetry
        /// </summary>
        public bool DisableNetworkProtectionPerfTelemetry { get; set; }

        public bool DisablePrivacyMode { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of RDP traffic. 
        /// </summary>
        public bool DisableRdpParsing { get; set; }

        public bool DisableRealtimeMonitoring { get; set; }

        public bool DisableRemovableDriveScanning { get; set; }

        public bool DisableRestorePoint { get; set; }

        public bool DisableScanningMappedNetworkDrivesForFullScan { get; set; }

        public bool DisableScanningNetworkFiles { get; set; }

        public bool DisableScriptScanning { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of SSH traffic
        /// </summary>
        public bool DisableSshParsing { get; set; }

        /// <summary>
        /// Disables the Tamper Detection and
        /// Tamper Remediation (TDT) features, including detection and remediation of
        /// indicators of malicious behavior such as missing security settings or disabled features.
        /// </summary>
        public bool DisableTDTFeature { get; set; }

        /// <summary>
        /// Specifies whether to disable inspection of processing TLSv1.2, including extraction of encryption metadata or ECH, ESNI.
        /// </summary>
        public bool DisableTlsParsing { get; set; }

        /// <summary>
        /// Byte, not bool, so values beyond 0 and 1 can be stored. No range check is applied.
        /// </summary>
        public byte EnableControlledFolderAccess { get; set; }

        /// <summary>
        /// Enable DNS Sinkhole as default network protection behavior
        /// </summary>
        public bool EnableDnsSinkhole { get; set; }

        /// <summary>
        /// Enable File Hash computation features
        /// </summary>
        public bool EnableFileHashComputation { get; set; }

        public bool EnableFullScanOnBatteryPower { get; set; }

        public bool EnableLowCpuPriority { get; set; }

        /// <summary>
        /// May be require to restart computer.
        /// </summary>
        public byte EnableNetworkProtection { get; set; }

        /// <summary>
        /// Define the channel for engine updates. By default the channel is set to 0 which is "Not Configured" see https://learn.microsoft.com/en-us/mem/configmgr/protect/deploy-use/endpoint-protection/software-updates
        /// </summary>
        public byte EngineUpdatesChannel { get; set; }

        /// <summary>
        /// Null until assigned, like every array and string property in this class. A null list and
        /// an empty list are both possible states for a test.
        /// </summary>
        public string[] ExclusionExtension { get; set; }

        /// <summary>
        /// Null until assigned. No format check is done on the strings stored here.
        /// </summary>
        public string[] ExclusionIpAddress { get; set; }

        /// <summary>
        /// Null until assigned. Paths are stored exactly as given, with no normalisation.
        /// </summary>
        public string[] ExclusionPath { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public string[] ExclusionProcess { get; set; }

        /// <summary>
        /// Ignore the proxy auto config URL.
        /// </summary>
        public bool ForceUseProxyOnly { get; set; }

        /// <summary>
        /// Defaults to 0, and any byte value is accepted.
        /// </summary>
        public byte HighThreatDefaultAction { get; set; }

        public byte LowThreatDefaultAction { get; set; }

        /// <summary>
        /// Defaults to 0, and any byte value is accepted.
        /// </summary>
        public byte MAPSReporting { get; set; }

        /// <summary>
        /// Allow definition and platform updates under metered connections. Updates using BITS, so this does not apply when downloading from a file share. Engine updates are always allowed under metered connections.
        /// </summary>
        public bool MeteredConnectionUpdates { get; set; }

        public byte ModerateThreatDefaultAction { get; set; }

        /// <summary>
        /// Define the channel for platform updates. By default the channel is set to 0 which is "Not Configured" see https://learn.microsoft.com/en-us/mem/configmgr/protect/deploy-use/endpoint-protection/software-updates
        /// </summary>
        public byte PlatformUpdatesChannel { get; set; }

        /// <summary>
        /// Null until assigned. The strings are stored as given and are not parsed.
        /// </summary>
        public string[] ProxyBypass { get; set; }

        /// <summary>
        /// Null until assigned, and not validated as a URL.
        /// </summary>
        public string ProxyPacUrl { get; set; }

        /// <summary>
        /// Null until assigned, and not validated.
        /// </summary>
        public string ProxyServer { get; set; }

        /// <summary>
        /// 0 - PUAProtection is disabled (default state)
        /// </summary>
        public byte PUAProtection { get; set; }

        /// <summary>
        /// purge the scan history (cleans the quaratine) after x days. Default is 0 days, which disables cleaning.
        /// </summary>
        public uint QuarantinePurgeItemsAfterDelay { get; set; }

        public bool RandomizeScheduleTaskTimes { get; set; }

        /// <summary>
        /// Defaults to 0, and any byte value is accepted.
        /// </summary>
        public byte RealTimeScanDirection { get; set; }

        public byte RemediationScheduleDay { get; set; }

        /// <summary>
        /// Defaults to TimeSpan.Zero. A zero value cannot be told apart from a time that was
        /// deliberately set to zero.
        /// </summary>
        public TimeSpan RemediationScheduleTime { get; set; }

        public uint ReportingAdditionalActionTimeOut { get; set; }

        public uint ReportingCriticalFailureTimeOut { get; set; }

        public uint ReportingNonCriticalTimeOut { get; set; }

        /// <summary>
        /// Defaults to 0. The byte type caps it at 255, and no narrower range is enforced.
        /// </summary>
        public byte ScanAvgCPULoadFactor { get; set; }

        public bool ScanOnlyIfIdleEnabled { get; set; }

        public byte ScanParameters { get; set; }

        /// <summary>
        /// purge the scan history after x days. Default is 0 days, which disables cleaning.
        /// </summary>
        public uint ScanPurgeItemsAfterDelay { get; set; }

        public byte ScanScheduleDay { get; set; }

        public uint ScanScheduleOffset { get; set; }

        /// <summary>
        /// Defaults to TimeSpan.Zero when never assigned.
        /// </summary>
        public TimeSpan ScanScheduleQuickScanTime { get; set; }

        /// <summary>
        /// Defaults to TimeSpan.Zero when never assigned.
        /// </summary>
        public TimeSpan ScanScheduleTime { get; set; }

        /// <summary>
        /// Defaults to 0, and the value is stored without a unit conversion.
        /// </summary>
        public uint SchedulerRandomizationTime { get; set; }

        public uint ServiceHealthReportInterval { get; set; }

        public byte SevereThreatDefaultAction { get; set; }

        /// <summary>
        /// Null until assigned. AddSharedSignaturesPath and SetSharedSignaturesPath both throw, so
        /// assign the property directly.
        /// </summary>
        public string SharedSignaturesPath { get; set; }

        /// <summary>
        /// Defaults to 0, and the value is stored as given.
        /// </summary>
        public uint SignatureAuGracePeriod { get; set; }

        public string SignatureBlobFileSharesSources { get; set; }

        public uint SignatureBlobUpdateInterval { get; set; }

        public string SignatureDefinitionUpdateFileSharesSources { get; set; }

        public bool SignatureDisableUpdateOnStartupWithoutEngine { get; set; }

        public string SignatureFallbackOrder { get; set; }

        public uint SignatureFirstAuGracePeriod { get; set; }

        public byte SignatureScheduleDay { get; set; }

        /// <summary>
        /// Defaults to TimeSpan.Zero when never assigned.
        /// </summary>
        public TimeSpan SignatureScheduleTime { get; set; }

        public uint SignatureUpdateCatchupInterval { get; set; }

        public uint SignatureUpdateInterval { get; set; }

        /// <summary>
        /// Defaults to 0, and any byte value is accepted.
        /// </summary>
        public byte SubmitSamplesConsent { get; set; }

        /// <summary>
        /// Paired with ThreatIDDefaultAction_Ids by position. Nothing in this class keeps the two
        /// arrays the same length, so a test that fills one should fill the other to match.
        /// </summary>
        public byte[] ThreatIDDefaultAction_Actions { get; set; }

        /// <summary>
        /// Null until assigned, since no constructor or initializer sets it. Readers must handle
        /// null as well as an empty array.
        /// </summary>
        public long[] ThreatIDDefaultAction_Ids { get; set; }

        public bool ThrottleForScheduledScanOnly { get; set; }

        /// <summary>
        /// Defaults to 0, and the value is stored as given.
        /// </summary>
        public uint TrustLabelProtectionStatus { get; set; }

        public bool UILockdown { get; set; }

        public byte UnknownThreatDefaultAction { get; set; }

        /// <summary>
        /// Defines list of exempted ASR-rules. Only these ASR-rules, existing in the ASRRules parameter, will be skipped over.
        /// </summary>
        public uint AddAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions)
        {
            // Every Add method throws NotImplementedException. Tests must assign the array
            // property directly instead of calling Add.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 2 of ASRRules_Ids.
        /// </summary>
        public uint AddAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 1 of ASRRules_Ids.
        /// </summary>
        public uint AddAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Apps listed here are allowlisted to make changes to protected folders.
        /// </summary>
        public uint AddControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications)
        {
            throw new NotImplementedException();
        }

        public uint AddControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders)
        {
            throw new NotImplementedException();
        }

        public uint AddExclusionExtension(string[] exclusionExtension)
        {
            throw new NotImplementedException();
        }

        public uint AddExclusionIpAddress(string[] exclusionIpAddress)
        {
            throw new NotImplementedException();
        }

        public uint AddExclusionPath(string[] exclusionPath)
        {
            throw new NotImplementedException();
        }

        public uint AddExclusionProcess(string[] exclusionProcess)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws like the other Add methods. No property on this class stores the force flag.
        /// </summary>
        public uint AddForce(bool force)
        {
            throw new NotImplementedException();
        }

        public uint AddSharedSignaturesPath(string sharedSignaturesPath)
        {
            throw new NotImplementedException();
        }

        public uint AddThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions)
        {
            throw new NotImplementedException();
        }

        public uint AddThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow datagram processing on Windows Server editions
        /// </summary>
        public uint RemoveAllowDatagramProcessingOnWinServer(bool allowDatagramProcessingOnWinServer)
        {
            // Every Remove method throws NotImplementedException, so no setting can be cleared
            // through this type.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow Network Protection to work on Down-Level OS versions
        /// </summary>
        public uint RemoveAllowNetworkProtectionDownLevel(bool allowNetworkProtectionDownLevel)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow network protection on Windows Server editions
        /// </summary>
        public uint RemoveAllowNetworkProtectionOnWinServer(bool allowNetworkProtectionOnWinServer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow switching to asynchronous inspection where appropriate
        /// </summary>
        public uint RemoveAllowSwitchToAsyncInspection(bool allowSwitchToAsyncInspection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines list of exempted ASR-rules. Only these ASR-rules, existing in the ASRRules parameter, will be skipped over.
        /// </summary>
        public uint RemoveAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 2 of ASRRules_Ids.
        /// </summary>
        public uint RemoveAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 1 of ASRRules_Ids.
        /// </summary>
        public uint RemoveAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids)
        {
            throw new NotImplementedException();
        }

        public uint RemoveCheckForSignaturesBeforeRunningScan(bool checkForSignaturesBeforeRunningScan)
        {
            throw new NotImplementedException();
        }

        public uint RemoveCloudBlockLevel(bool cloudBlockLevel)
        {
            throw new NotImplementedException();
        }

        public uint RemoveCloudExtendedTimeout(bool cloudExtendedTimeout)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Apps listed here are allowlisted to make changes to protected folders.
        /// </summary>
        public uint RemoveControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications)
        {
            throw new NotImplementedException();
        }

        public uint RemoveControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDefinitionUpdatesChannel(bool definitionUpdatesChannel)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableArchiveScanning(bool disableArchiveScanning)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableAutoExclusions(bool disableAutoExclusions)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableBehaviorMonitoring(bool disableBehaviorMonitoring)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableBlockAtFirstSeen(bool disableBlockAtFirstSeen)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableCatchupFullScan(bool disableCatchupFullScan)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableCatchupQuickScan(bool disableCatchupQuickScan)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disables CPU throttling on idle scans.
        /// </summary>
        public uint RemoveDisableCpuThrottleOnIdleScans(bool disableCpuThrottleOnIdleScans)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable UDP connection inspection, including protocol processing upon receipt of an initial datagram.
        /// </summary>
        public uint RemoveDisableDatagramProcessing(bool disableDatagramProcessing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of DNS traffic transported over the TCP protocol.
        /// </summary>
        public uint RemoveDisableDnsOverTcpParsing(bool disableDnsOverTcpParsing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of DNS traffic transported over the UDP protocol.
        /// </summary>
        public uint RemoveDisableDnsParsing(bool disableDnsParsing)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableEmailScanning(bool disableEmailScanning)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of FTP traffic.
        /// </summary>
        public uint RemoveDisableFtpParsing(bool disableFtpParsing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// If this option is set the computer won't receive engine updates before the engines updates for all the rings are set. 
        /// </summary>
        public uint RemoveDisableGradualRelease(bool disableGradualRelease)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of processing HTTP traffic. 
        /// </summary>
        public uint RemoveDisableHttpParsing(bool disableHttpParsing)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableInboundConnectionFiltering(bool disableInboundConnectionFiltering)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Turns off Windows Defender Intrusion Prevention
        /// </summary>
        public uint RemoveDisableIntrusionPreventionSystem(bool disableIntrusionPreventionSystem)
        {
            // Throws, and no matching property exists in this class.
            throw new NotImplementedException();
        }

        public uint RemoveDisableIOAVProtection(bool disableIOAVProtection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disable network protection performance telemetry
        /// </summary>
        public uint RemoveDisableNetworkProtectionPerfTelemetry(bool disableNetworkProtectionPerfTelemetry)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisablePrivacyMode(bool disablePrivacyMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of RDP traffic. 
        /// </summary>
        public uint RemoveDisableRdpParsing(bool disableRdpParsing)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableRealtimeMonitoring(bool disableRealtimeMonitoring)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableRemovableDriveScanning(bool disableRemovableDriveScanning)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableRestorePoint(bool disableRestorePoint)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableScanningMappedNetworkDrivesForFullScan(bool disableScanningMappedNetworkDrivesForFullScan)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableScanningNetworkFiles(bool disableScanningNetworkFiles)
        {
            throw new NotImplementedException();
        }

        public uint RemoveDisableScriptScanning(bool disableScriptScanning)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of SSH traffic
        /// </summary>
        public uint RemoveDisableSshParsing(bool disableSshParsing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disables the Tamper Detection and
        /// Tamper Remediation (TDT) features, including detection and remediation of
        /// indicators of malicious behavior such as missing security settings or disabled features.
        /// </summary>
        public uint RemoveDisableTDTFeature(bool disableTDTFeature)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of processing TLSv1.2, including extraction of encryption metadata or ECH, ESNI.
        /// </summary>
        public uint RemoveDisableTlsParsing(bool disableTlsParsing)
        {
            throw new NotImplementedException();
        }

        public uint RemoveEnableControlledFolderAccess(bool enableControlledFolderAccess)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enable DNS Sinkhole as default network protection behavior
        /// </summary>
        public uint RemoveEnableDnsSinkhole(bool enableDnsSinkhole)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enable File Hash computation features
        /// </summary>
        public uint RemoveEnableFileHashComputation(bool enableFileHashComputation)
        {
            throw new NotImplementedException();
        }

        public uint RemoveEnableFullScanOnBatteryPower(bool enableFullScanOnBatteryPower)
        {
            throw new NotImplementedException();
        }

        public uint RemoveEnableLowCpuPriority(bool enableLowCpuPriority)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// May be require to restart computer.
        /// </summary>
        public uint RemoveEnableNetworkProtection(bool enableNetworkProtection)
        {
            throw new NotImplementedException();
        }

        public uint RemoveEngineUpdatesChannel(bool engineUpdatesChannel)
        {
            throw new NotImplementedException();
        }

        public uint RemoveExclusionExtension(string[] exclusionExtension)
        {
            throw new NotImplementedException();
        }

        public uint RemoveExclusionIpAddress(string[] exclusionIpAddress)
        {
            throw new NotImplementedException();
        }

        public uint RemoveExclusionPath(string[] exclusionPath)
        {
            throw new NotImplementedException();
        }

        public uint RemoveExclusionProcess(string[] exclusionProcess)
        {
            throw new NotImplementedException();
        }

        public uint RemoveForce(bool force)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignore the proxy auto config URL.
        /// </summary>
        public uint RemoveForceUseProxyOnly(bool forceUseProxyOnly)
        {
            throw new NotImplementedException();
        }

        public uint RemoveHighThreatDefaultAction(bool highThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint RemoveLowThreatDefaultAction(bool lowThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint RemoveMAPSReporting(bool mAPSReporting)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow definition and platform updates under metered connections. Updates using BITS, so this does not apply when downloading from a file share. Engine updates are always allowed under metered connections.
        /// </summary>
        public uint RemoveMeteredConnectionUpdates(bool meteredConnectionUpdates)
        {
            throw new NotImplementedException();
        }

        public uint RemoveModerateThreatDefaultAction(bool moderateThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint RemovePlatformUpdatesChannel(bool platformUpdatesChannel)
        {
            throw new NotImplementedException();
        }

        public uint RemoveProxyBypass(bool proxyBypass)
        {
            throw new NotImplementedException();
        }

        public uint RemoveProxyPacUrl(bool proxyPacUrl)
        {
            throw new NotImplementedException();
        }

        public uint RemoveProxyServer(bool proxyServer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 0 - PUAProtection is disabled (default state)
        /// </summary>
        public uint RemovePUAProtection(bool pUAProtection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// purge the scan history (cleans the quaratine) after x days. Default is 0 days, which disables cleaning.
        /// </summary>
        public uint RemoveQuarantinePurgeItemsAfterDelay(bool quarantinePurgeItemsAfterDelay)
        {
            throw new NotImplementedException();
        }

        public uint RemoveRandomizeScheduleTaskTimes(bool randomizeScheduleTaskTimes)
        {
            throw new NotImplementedException();
        }

        public uint RemoveRealTimeScanDirection(bool realTimeScanDirection)
        {
            throw new NotImplementedException();
        }

        public uint RemoveRemediationScheduleDay(bool remediationScheduleDay)
        {
            throw new NotImplementedException();
        }

        public uint RemoveRemediationScheduleTime(bool remediationScheduleTime)
        {
            throw new NotImplementedException();
        }

        public uint RemoveReportingAdditionalActionTimeOut(bool reportingAdditionalActionTimeOut)
        {
            throw new NotImplementedException();
        }

        public uint RemoveReportingCriticalFailureTimeOut(bool reportingCriticalFailureTimeOut)
        {
            throw new NotImplementedException();
        }

        public uint RemoveReportingNonCriticalTimeOut(bool reportingNonCriticalTimeOut)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanAvgCPULoadFactor(bool scanAvgCPULoadFactor)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanOnlyIfIdleEnabled(bool scanOnlyIfIdleEnabled)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanParameters(bool scanParameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// purge the scan history after x days. Default is 0 days, which disables cleaning.
        /// </summary>
        public uint RemoveScanPurgeItemsAfterDelay(bool scanPurgeItemsAfterDelay)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanScheduleDay(bool scanScheduleDay)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanScheduleOffset(bool scanScheduleOffset)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanScheduleQuickScanTime(bool scanScheduleQuickScanTime)
        {
            throw new NotImplementedException();
        }

        public uint RemoveScanScheduleTime(bool scanScheduleTime)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSchedulerRandomizationTime(bool schedulerRandomizationTime)
        {
            throw new NotImplementedException();
        }

        public uint RemoveServiceHealthReportInterval(bool serviceHealthReportInterval)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSevereThreatDefaultAction(bool severeThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSharedSignaturesPath(bool sharedSignaturesPath)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureAuGracePeriod(bool signatureAuGracePeriod)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureBlobFileSharesSources(bool signatureBlobFileSharesSources)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureBlobUpdateInterval(bool signatureBlobUpdateInterval)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureDefinitionUpdateFileSharesSources(bool signatureDefinitionUpdateFileSharesSources)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureDisableUpdateOnStartupWithoutEngine(bool signatureDisableUpdateOnStartupWithoutEngine)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureFallbackOrder(bool signatureFallbackOrder)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureFirstAuGracePeriod(bool signatureFirstAuGracePeriod)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureScheduleDay(bool signatureScheduleDay)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureScheduleTime(bool signatureScheduleTime)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureUpdateCatchupInterval(bool signatureUpdateCatchupInterval)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSignatureUpdateInterval(bool signatureUpdateInterval)
        {
            throw new NotImplementedException();
        }

        public uint RemoveSubmitSamplesConsent(bool submitSamplesConsent)
        {
            throw new NotImplementedException();
        }

        public uint RemoveThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions)
        {
            throw new NotImplementedException();
        }

        public uint RemoveThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids)
        {
            throw new NotImplementedException();
        }

        public uint RemoveThrottleForScheduledScanOnly(bool throttleForScheduledScanOnly)
        {
            throw new NotImplementedException();
        }

        public uint RemoveTrustLabelProtectionStatus(bool trustLabelProtectionStatus)
        {
            throw new NotImplementedException();
        }

        public uint RemoveUILockdown(bool uILockdown)
        {
            throw new NotImplementedException();
        }

        public uint RemoveUnknownThreatDefaultAction(bool unknownThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Part of IReportToConsole. This is the only member here besides the auto-properties that
        /// runs without throwing.
        /// </summary>
        public string ReportToConsole()
        {
            // Always returns an empty string, whatever the properties hold, so this object adds
            // nothing to a console report and callers get no text to compare.
            return string.Empty;
        }

        /// <summary>
        /// Allow datagram processing on Windows Server editions
        /// </summary>
        public uint SetAllowDatagramProcessingOnWinServer(bool allowDatagramProcessingOnWinServer)
        {
            // Every Set method throws NotImplementedException. Change the matching property
            // directly; these uint-returning calls never produce a result code.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow Network Protection to work on Down-Level OS versions
        /// </summary>
        public uint SetAllowNetworkProtectionDownLevel(bool allowNetworkProtectionDownLevel)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow network protection on Windows Server editions
        /// </summary>
        public uint SetAllowNetworkProtectionOnWinServer(bool allowNetworkProtectionOnWinServer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow switching to asynchronous inspection where appropriate
        /// </summary>
        public uint SetAllowSwitchToAsyncInspection(bool allowSwitchToAsyncInspection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines list of exempted ASR-rules. Only these ASR-rules, existing in the ASRRules parameter, will be skipped over.
        /// </summary>
        public uint SetAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 2 of ASRRules_Ids.
        /// </summary>
        public uint SetAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defines the Attack surface reduction rules, and associate actions that will be applied to the devices. This property will be applied in conjunction with part 1 of ASRRules_Ids.
        /// </summary>
        public uint SetAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids)
        {
            throw new NotImplementedException();
        }

        public uint SetCheckForSignaturesBeforeRunningScan(bool checkForSignaturesBeforeRunningScan)
        {
            throw new NotImplementedException();
        }

        public uint SetCloudBlockLevel(byte cloudBlockLevel)
        {
            throw new NotImplementedException();
        }

        public uint SetCloudExtendedTimeout(uint cloudExtendedTimeout)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Apps listed here are allowlisted to make changes to protected folders.
        /// </summary>
        public uint SetControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications)
        {
            throw new NotImplementedException();
        }

        public uint SetControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders)
        {
            throw new NotImplementedException();
        }

        public uint SetDefinitionUpdatesChannel(byte definitionUpdatesChannel)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableArchiveScanning(bool disableArchiveScanning)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableAutoExclusions(bool disableAutoExclusions)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableBehaviorMonitoring(bool disableBehaviorMonitoring)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableBlockAtFirstSeen(bool disableBlockAtFirstSeen)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableCatchupFullScan(bool disableCatchupFullScan)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableCatchupQuickScan(bool disableCatchupQuickScan)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disables CPU throttling on idle scans.
        /// </summary>
        public uint SetDisableCpuThrottleOnIdleScans(bool disableCpuThrottleOnIdleScans)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable UDP connection inspection, including protocol processing upon receipt of an initial datagram.
        /// </summary>
        public uint SetDisableDatagramProcessing(bool disableDatagramProcessing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of DNS traffic transported over the TCP protocol.
        /// </summary>
        public uint SetDisableDnsOverTcpParsing(bool disableDnsOverTcpParsing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of DNS traffic transported over the UDP protocol.
        /// </summary>
        public uint SetDisableDnsParsing(bool disableDnsParsing)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableEmailScanning(bool disableEmailScanning)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of FTP traffic.
        /// </summary>
        public uint SetDisableFtpParsing(bool disableFtpParsing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// If this option is set the computer won't receive engine updates before the engines updates for all the rings are set. 
        /// </summary>
        public uint SetDisableGradualRelease(bool disableGradualRelease)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of processing HTTP traffic. 
        /// </summary>
        public uint SetDisableHttpParsing(bool disableHttpParsing)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableInboundConnectionFiltering(bool disableInboundConnectionFiltering)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Turns off Windows Defender Intrusion Prevention
        /// </summary>
        public uint SetDisableIntrusionPreventionSystem(bool disableIntrusionPreventionSystem)
        {
            // Throws. No property on this class stores this flag, so the value cannot be observed
            // here.
            throw new NotImplementedException();
        }

        public uint SetDisableIOAVProtection(bool disableIOAVProtection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disable network protection performance telemetry
        /// </summary>
        public uint SetDisableNetworkProtectionPerfTelemetry(bool disableNetworkProtectionPerfTelemetry)
        {
            throw new NotImplementedException();
        }

        public uint SetDisablePrivacyMode(bool disablePrivacyMode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of RDP traffic. 
        /// </summary>
        public uint SetDisableRdpParsing(bool disableRdpParsing)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableRealtimeMonitoring(bool disableRealtimeMonitoring)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableRemovableDriveScanning(bool disableRemovableDriveScanning)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableRestorePoint(bool disableRestorePoint)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableScanningMappedNetworkDrivesForFullScan(bool disableScanningMappedNetworkDrivesForFullScan)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableScanningNetworkFiles(bool disableScanningNetworkFiles)
        {
            throw new NotImplementedException();
        }

        public uint SetDisableScriptScanning(bool disableScriptScanning)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of SSH traffic
        /// </summary>
        public uint SetDisableSshParsing(bool disableSshParsing)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disables the Tamper Detection and
        /// Tamper Remediation (TDT) features, including detection and remediation of
        /// indicators of malicious behavior such as missing security settings or disabled features.
        /// </summary>
        public uint SetDisableTDTFeature(bool disableTDTFeature)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Specifies whether to disable inspection of processing TLSv1.2, including extraction of encryption metadata or ECH, ESNI.
        /// </summary>
        public uint SetDisableTlsParsing(bool disableTlsParsing)
        {
            throw new NotImplementedException();
        }

        public uint SetEnableControlledFolderAccess(byte enableControlledFolderAccess)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enable DNS Sinkhole as default network protection behavior
        /// </summary>
        public uint SetEnableDnsSinkhole(bool enableDnsSinkhole)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Enable File Hash computation features
        /// </summary>
        public uint SetEnableFileHashComputation(bool enableFileHashComputation)
        {
            throw new NotImplementedException();
        }

        public uint SetEnableFullScanOnBatteryPower(bool enableFullScanOnBatteryPower)
        {
            throw new NotImplementedException();
        }

        public uint SetEnableLowCpuPriority(bool enableLowCpuPriority)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// May be require to restart computer.
        /// </summary>
        public uint SetEnableNetworkProtection(byte enableNetworkProtection)
        {
            throw new NotImplementedException();
        }

        public uint SetEngineUpdatesChannel(byte engineUpdatesChannel)
        {
            throw new NotImplementedException();
        }

        public uint SetExclusionExtension(string[] exclusionExtension)
        {
            throw new NotImplementedException();
        }

        public uint SetExclusionIpAddress(string[] exclusionIpAddress)
        {
            throw new NotImplementedException();
        }

        public uint SetExclusionPath(string[] exclusionPath)
        {
            throw new NotImplementedException();
        }

        public uint SetExclusionProcess(string[] exclusionProcess)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws. No property on this class holds the value passed here.
        /// </summary>
        public uint SetForce(bool force)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ignore the proxy auto config URL.
        /// </summary>
        public uint SetForceUseProxyOnly(bool forceUseProxyOnly)
        {
            throw new NotImplementedException();
        }

        public uint SetHighThreatDefaultAction(byte highThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint SetLowThreatDefaultAction(byte lowThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint SetMAPSReporting(byte mAPSReporting)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Allow definition and platform updates under metered connections. Updates using BITS, so this does not apply when downloading from a file share. Engine updates are always allowed under metered connections.
        /// </summary>
        public uint SetMeteredConnectionUpdates(bool meteredConnectionUpdates)
        {
            throw new NotImplementedException();
        }

        public uint SetModerateThreatDefaultAction(byte moderateThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint SetPlatformUpdatesChannel(byte platformUpdatesChannel)
        {
            throw new NotImplementedException();
        }

        public uint SetProxyBypass(string[] proxyBypass)
        {
            throw new NotImplementedException();
        }

        public uint SetProxyPacUrl(string proxyPacUrl)
        {
            throw new NotImplementedException();
        }

        public uint SetProxyServer(string proxyServer)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 0 - PUAProtection is disabled (default state)
        /// </summary>
        public uint SetPUAProtection(byte pUAProtection)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// purge the scan history (cleans the quaratine) after x days. Default is 0 days, which disables cleaning.
        /// </summary>
        public uint SetQuarantinePurgeItemsAfterDelay(uint quarantinePurgeItemsAfterDelay)
        {
            throw new NotImplementedException();
        }

        public uint SetRandomizeScheduleTaskTimes(bool randomizeScheduleTaskTimes)
        {
            throw new NotImplementedException();
        }

        public uint SetRealTimeScanDirection(byte realTimeScanDirection)
        {
            throw new NotImplementedException();
        }

        public uint SetRemediationScheduleDay(byte remediationScheduleDay)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws. RemediationScheduleTime can only be set through its TimeSpan property.
        /// </summary>
        public uint SetRemediationScheduleTime(DateTime remediationScheduleTime)
        {
            throw new NotImplementedException();
        }

        public uint SetReportingAdditionalActionTimeOut(uint reportingAdditionalActionTimeOut)
        {
            throw new NotImplementedException();
        }

        public uint SetReportingCriticalFailureTimeOut(uint reportingCriticalFailureTimeOut)
        {
            throw new NotImplementedException();
        }

        public uint SetReportingNonCriticalTimeOut(uint reportingNonCriticalTimeOut)
        {
            throw new NotImplementedException();
        }

        public uint SetScanAvgCPULoadFactor(byte scanAvgCPULoadFactor)
        {
            throw new NotImplementedException();
        }

        public uint SetScanOnlyIfIdleEnabled(bool scanOnlyIfIdleEnabled)
        {
            throw new NotImplementedException();
        }

        public uint SetScanParameters(byte scanParameters)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// purge the scan history after x days. Default is 0 days, which disables cleaning.
        /// </summary>
        public uint SetScanPurgeItemsAfterDelay(uint scanPurgeItemsAfterDelay)
        {
            throw new NotImplementedException();
        }

        public uint SetScanScheduleDay(byte scanScheduleDay)
        {
            throw new NotImplementedException();
        }

        public uint SetScanScheduleOffset(uint scanScheduleOffset)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws. Set ScanScheduleQuickScanTime directly instead.
        /// </summary>
        public uint SetScanScheduleQuickScanTime(DateTime scanScheduleQuickScanTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws. Set ScanScheduleTime directly instead.
        /// </summary>
        public uint SetScanScheduleTime(DateTime scanScheduleTime)
        {
            throw new NotImplementedException();
        }

        public uint SetSchedulerRandomizationTime(uint schedulerRandomizationTime)
        {
            throw new NotImplementedException();
        }

        public uint SetServiceHealthReportInterval(uint serviceHealthReportInterval)
        {
            throw new NotImplementedException();
        }

        public uint SetSevereThreatDefaultAction(byte severeThreatDefaultAction)
        {
            throw new NotImplementedException();
        }

        public uint SetSharedSignaturesPath(string sharedSignaturesPath)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureAuGracePeriod(uint signatureAuGracePeriod)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureBlobFileSharesSources(string signatureBlobFileSharesSources)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureBlobUpdateInterval(uint signatureBlobUpdateInterval)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureDefinitionUpdateFileSharesSources(string signatureDefinitionUpdateFileSharesSources)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureDisableUpdateOnStartupWithoutEngine(bool signatureDisableUpdateOnStartupWithoutEngine)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureFallbackOrder(string signatureFallbackOrder)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureFirstAuGracePeriod(uint signatureFirstAuGracePeriod)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureScheduleDay(byte signatureScheduleDay)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws. Set SignatureScheduleTime directly instead.
        /// </summary>
        public uint SetSignatureScheduleTime(DateTime signatureScheduleTime)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureUpdateCatchupInterval(uint signatureUpdateCatchupInterval)
        {
            throw new NotImplementedException();
        }

        public uint SetSignatureUpdateInterval(uint signatureUpdateInterval)
        {
            throw new NotImplementedException();
        }

        public uint SetSubmitSamplesConsent(byte submitSamplesConsent)
        {
            throw new NotImplementedException();
        }

        public uint SetThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions)
        {
            throw new NotImplementedException();
        }

        public uint SetThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids)
        {
            throw new NotImplementedException();
        }

        public uint SetThrottleForScheduledScanOnly(bool throttleForScheduledScanOnly)
        {
            throw new NotImplementedException();
        }

        public uint SetTrustLabelProtectionStatus(uint trustLabelProtectionStatus)
        {
            throw new NotImplementedException();
        }

        public uint SetUILockdown(bool uILockdown)
        {
            throw new NotImplementedException();
        }

        public uint SetUnknownThreatDefaultAction(byte unknownThreatDefaultAction)
        {
            throw new NotImplementedException();
        }
    }
}
