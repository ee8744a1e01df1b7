/*
 * Describes a Windows Defender settings object as a contract only, with read-write properties
 * typed as bool, byte, uint, string, TimeSpan and arrays, and Add, Remove and Set methods that
 * each return uint. Set methods take the matching property's type, except the schedule-time
 * setters, which take DateTime while their properties are TimeSpan. Remove methods for
 * single-value settings take a bool whatever the setting's own type. Add and Remove for most list
 * settings take arrays of the element type. Nothing here fixes an order of calls or ties a
 * property's value to what a method call did.
 */
using System;

namespace EvviNo.Hub.Device.Management.Models
{
    /// <summary>
    /// Because it extends IReportToConsole, every implementation must also meet that interface's
    /// contract; no member declared here refers to it.
    /// </summary>
    public interface IWindowsDefender : IReportToConsole {
        /// <summary>
        /// The four Allow* flags each have a Set and a Remove method but no Add method. Remove
        /// takes a bool rather than naming a value to take away.
        /// </summary>
        bool AllowDatagramProcessingOnWinServer {
            get;
            set;
        }
        bool AllowNetworkProtectionDownLevel {
            get;
            set;
        }
        bool AllowNetworkProtectionOnWinServer {
            get;
            set;
        }
        bool AllowSwitchToAsyncInspection {
            get;
            set;
        }
        /// <summary>
        /// This list setting can be written through its property setter or through Set, Add and
        /// Remove, all of which take a string array. How Add and Remove treat duplicates or absent
        /// items is left to the implementation.
        /// </summary>
        string[] AttackSurfaceReductionOnlyExclusions {
            get;
            set;
        }
        /// <summary>
        /// Rule actions are a byte array and rule ids a string array, kept as two separate
        /// properties, each with its own Add, Remove and Set. The interface does not link their
        /// lengths or order, so code that changes one must keep the other in step itself.
        /// </summary>
        byte[] AttackSurfaceReductionRules_Actions {
            get;
            set;
        }
        string[] AttackSurfaceReductionRules_Ids {
            get;
            set;
        }
        bool CheckForSignaturesBeforeRunningScan {
            get;
            set;
        }
        /// <summary>
        /// CloudBlockLevel is a byte, so any value from 0 to 255 fits the type and nothing here
        /// narrows that range. Its Set takes a byte, but RemoveCloudBlockLevel takes a bool.
        /// </summary>
        byte CloudBlockLevel {
            get;
            set;
        }
        /// <summary>
        /// A uint holds 0 to 4294967295. The interface gives no unit for this timeout, and its
        /// Remove method takes a bool.
        /// </summary>
        uint CloudExtendedTimeout {
            get;
            set;
        }
        /// <summary>
        /// This flag sits here among the C settings, but its Set and Remove methods are declared
        /// near the end of each method group.
        /// </summary>
        bool ThrottleForScheduledScanOnly {
            get;
            set;
        }
        /// <summary>
        /// ComputerID is the only property with no Set, Add or Remove method, so it can be written
        /// only through its own setter.
        /// </summary>
        string ComputerID {
            get;
            set;
        }
        /// <summary>
        /// Both controlled-folder-access lists are string arrays, each with Add, Remove and Set
        /// methods that take string arrays.
        /// </summary>
        string[] ControlledFolderAccessAllowedApplications {
            get;
            set;
        }
        string[] ControlledFolderAccessProtectedFolders {
            get;
            set;
        }
        /// <summary>
        /// The update-channel settings, this one and the engine and platform channels, are bytes.
        /// Each Set takes a byte and each Remove takes a bool.
        /// </summary>
        byte DefinitionUpdatesChannel {
            get;
            set;
        }
        /// <summary>
        /// From here through DisableTlsParsing, each Disable* flag is a bool whose Set and Remove
        /// methods both take a bool, and none has an Add method.
        /// </summary>
        bool DisableArchiveScanning {
            get;
            set;
        }
        bool DisableAutoExclusions {
            get;
            set;
        }
        bool DisableBehaviorMonitoring {
            get;
            set;
        }
        bool DisableBlockAtFirstSeen {
            get;
            set;
        }
        bool DisableCatchupFullScan {
            get;
            set;
        }
        bool DisableCatchupQuickScan {
            get;
            set;
        }
        bool DisableCpuThrottleOnIdleScans {
            get;
            set;
        }
        bool DisableDatagramProcessing {
            get;
            set;
        }
        /// <summary>
        /// DNS-over-TCP parsing and DNS parsing are separate flags, so turning one off leaves the
        /// other's value unchanged in this contract.
        /// </summary>
        bool DisableDnsOverTcpParsing {
            get;
            set;
        }
        bool DisableDnsParsing {
            get;
            set;
        }
        bool DisableEmailScanning {
            get;
            set;
        }
        bool DisableFtpParsing {
            get;
            set;
        }
        bool DisableGradualRelease {
            get;
            set;
        }
        bool DisableHttpParsing {
            get;
            set;
        }
        bool DisableInboundConnectionFiltering {
            get;
            set;
        }
        bool DisableIOAVProtection {
            get;
            set;
        }
        bool DisableNetworkProtectionPerfTelemetry {
            get;
            set;
        }
        bool DisablePrivacyMode {
            get;
            set;
        }
        bool DisableRdpParsing {
            get;
            set;
        }
        /// <summary>
        /// Like the other Disable* flags, this one is written through a bool Set or Remove. Reading
        /// the property does not show whether either method was called.
        /// </summary>
        bool DisableRealtimeMonitoring {
            get;
            set;
        }
        bool DisableRemovableDriveScanning {
            get;
            set;
        }
        bool DisableRestorePoint {
            get;
            set;
        }
        bool DisableScanningMappedNetworkDrivesForFullScan {
            get;
            set;
        }
        bool DisableScanningNetworkFiles {
            get;
            set;
        }
        bool DisableScriptScanning {
            get;
            set;
        }
        bool DisableSshParsing {
            get;
            set;
        }
        bool DisableTDTFeature {
            get;
            set;
        }
        bool DisableTlsParsing {
            get;
            set;
        }

        /// <summary>
        /// Despite its Enable prefix, this is a byte, not a bool, as is EnableNetworkProtection
        /// below. Their Set methods take a byte and their Remove methods take a bool.
        /// </summary>
        byte EnableControlledFolderAccess {
            get;
            set;
        }
        /// <summary>
        /// These Enable* settings, unlike the two byte-typed ones, are plain bools with bool Set
        /// and Remove methods.
        /// </summary>
        bool EnableDnsSinkhole {
            get;
            set;
        }
        bool EnableFileHashComputation {
            get;
            set;
        }
        bool EnableFullScanOnBatteryPower {
            get;
            set;
        }
        bool EnableLowCpuPriority {
            get;
            set;
        }
        byte EnableNetworkProtection {
            get;
            set;
        }
        byte EngineUpdatesChannel {
            get;
            set;
        }
        /// <summary>
        /// The four exclusion lists, for extensions, IP addresses, paths and processes, are string
        /// arrays, each with Add, Remove and Set methods taking a string array.
        /// </summary>
        string[] ExclusionExtension {
            get;
            set;
        }
        string[] ExclusionIpAddress {
            get;
            set;
        }
        string[] ExclusionPath {
            get;
            set;
        }
        string[] ExclusionProcess {
            get;
            set;
        }
        /// <summary>
        /// This bool has only Set and Remove methods. It is separate from the proxy server, PAC URL
        /// and bypass settings below, and the interface does not relate them.
        /// </summary>
        bool ForceUseProxyOnly {
            get;
            set;
        }
        /// <summary>
        /// The threat default actions for high, low, moderate, severe and unknown threats are each
        /// a byte. Set takes a byte, Remove takes a bool, and the interface attaches no named
        /// values to the numbers.
        /// </summary>
        byte HighThreatDefaultAction {
            get;
            set;
        }
        byte LowThreatDefaultAction {
            get;
            set;
        }
        /// <summary>
        /// This is a byte with byte Set and bool Remove methods, and the interface gives no allowed
        /// values.
        /// </summary>
        byte MAPSReporting {
            get;
            set;
        }
        bool MeteredConnectionUpdates {
            get;
            set;
        }
        byte ModerateThreatDefaultAction {
            get;
            set;
        }
        byte PlatformUpdatesChannel {
            get;
            set;
        }
        /// <summary>
        /// ProxyBypass is a string array, yet SetProxyBypass is its only array-taking method.
        /// RemoveProxyBypass takes a bool and there is no AddProxyBypass, so items cannot be added
        /// or removed one at a time through this contract.
        /// </summary>
        string[] ProxyBypass {
            get;
            set;
        }
        /// <summary>
        /// Both proxy locations are single strings, with string Set methods and bool Remove
        /// methods.
        /// </summary>
        string ProxyPacUrl {
            get;
            set;
        }
        string ProxyServer {
            get;
            set;
        }
        byte PUAProtection {
            get;
            set;
        }
        /// <summary>
        /// The purge delays and the reporting timeouts below are uints with uint Set methods. No
        /// unit is given, and each Remove takes a bool.
        /// </summary>
        uint QuarantinePurgeItemsAfterDelay {
            get;
            set;
        }
        bool RandomizeScheduleTaskTimes {
            get;
            set;
        }
        byte RealTimeScanDirection {
            get;
            set;
        }
        /// <summary>
        /// Remediation day is a byte and remediation time is a TimeSpan, but
        /// SetRemediationScheduleTime takes a DateTime. A caller holding a TimeSpan of 02:00 must
        /// build a DateTime to pass it, and which part of that DateTime is used is not fixed here.
        /// </summary>
        byte RemediationScheduleDay {
            get;
            set;
        }
        TimeSpan RemediationScheduleTime {
            get;
            set;
        }
        uint ReportingAdditionalActionTimeOut {
            get;
            set;
        }
        uint ReportingCriticalFailureTimeOut {
            get;
            set;
        }
        uint ReportingNonCriticalTimeOut {
            get;
            set;
        }
        /// <summary>
        /// This byte fits 0 to 255, and the interface does not restrict it to a narrower range such
        /// as a percentage.
        /// </summary>
        byte ScanAvgCPULoadFactor {
            get;
            set;
        }
        bool ScanOnlyIfIdleEnabled {
            get;
            set;
        }
        /// <summary>
        /// This is a byte with byte Set and bool Remove methods, and the interface gives no meaning
        /// to particular values.
        /// </summary>
        byte ScanParameters {
            get;
            set;
        }
        uint ScanPurgeItemsAfterDelay {
            get;
            set;
        }
        byte ScanScheduleDay {
            get;
            set;
        }
        /// <summary>
        /// The offset and the randomization time below are uints with uint setters, and no unit is
        /// stated.
        /// </summary>
        uint ScanScheduleOffset {
            get;
            set;
        }
        /// <summary>
        /// Both scan times are TimeSpan properties whose Set methods take a DateTime, the same
        /// mismatch as the remediation and signature schedule times.
        /// </summary>
        TimeSpan ScanScheduleQuickScanTime {
            get;
            set;
        }
        TimeSpan ScanScheduleTime {
            get;
            set;
        }
        uint SchedulerRandomizationTime {
            get;
            set;
        }
        uint ServiceHealthReportInterval {
            get;
            set;
        }
        byte SevereThreatDefaultAction {
            get;
            set;
        }
        /// <summary>
        /// Although this is one string, it has AddSharedSignaturesPath and SetSharedSignaturesPath,
        /// both taking a string, while RemoveSharedSignaturesPath takes a bool. How adding a string
        /// to a single-valued setting behaves is up to the implementation.
        /// </summary>
        string SharedSignaturesPath {
            get;
            set;
        }
        uint SignatureAuGracePeriod {
            get;
            set;
        }
        /// <summary>
        /// Both file-share source settings are single strings rather than arrays, so the interface
        /// gives no list structure for naming more than one share.
        /// </summary>
        string SignatureBlobFileSharesSources {
            get;
            set;
        }
        uint SignatureBlobUpdateInterval {
            get;
            set;
        }
        string SignatureDefinitionUpdateFileSharesSources {
            get;
            set;
        }
        /// <summary>
        /// This bool follows the usual pattern of a bool Set and a bool Remove.
        /// </summary>
        bool SignatureDisableUpdateOnStartupWithoutEngine {
            get;
            set;
        }
        /// <summary>
        /// The fallback order is a single string with a string setter, and its format is not
        /// defined by this interface.
        /// </summary>
        string SignatureFallbackOrder {
            get;
            set;
        }
        uint SignatureFirstAuGracePeriod {
            get;
            set;
        }
        /// <summary>
        /// The signature schedule has a byte day and a TimeSpan time, and SetSignatureScheduleTime
        /// takes a DateTime, matching the scan and remediation schedules.
        /// </summary>
        byte SignatureScheduleDay {
            get;
            set;
        }
        TimeSpan SignatureScheduleTime {
            get;
            set;
        }
        /// <summary>
        /// The catch-up interval and update interval are uints with uint Set methods and bool
        /// Remove methods.
        /// </summary>
        uint SignatureUpdateCatchupInterval {
            get;
            set;
        }
        uint SignatureUpdateInterval {
            get;
            set;
        }
        byte SubmitSamplesConsent {
            get;
            set;
        }
        /// <summary>
        /// Threat-ID default actions are split into a byte array of actions and a long array of
        /// ids, so ids may use the full 64-bit range. As with the attack surface reduction pairs,
        /// nothing here keeps the two arrays aligned.
        /// </summary>
        byte[] ThreatIDDefaultAction_Actions {
            get;
            set;
        }
        long[] ThreatIDDefaultAction_Ids {
            get;
            set;
        }
        /// <summary>
        /// TrustLabelProtectionStatus is a uint rather than a bool or byte, with a uint Set and a
        /// bool Remove.
        /// </summary>
        uint TrustLabelProtectionStatus {
            get;
            set;
        }
        bool UILockdown {
            get;
            set;
        }
        byte UnknownThreatDefaultAction {
            get;
            set;
        }

        /// <summary>
        /// Add methods exist only for the list settings other than ProxyBypass, plus
        /// SharedSignaturesPath and Force. Each returns a uint that this interface gives no meaning
        /// to.
        /// </summary>
        uint AddAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions);

        uint AddAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions);

        uint AddAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids);

        uint AddControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications);

        uint AddControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders);

        uint AddExclusionExtension(string[] exclusionExtension);

        uint AddExclusionIpAddress(string[] exclusionIpAddress);

        uint AddExclusionPath(string[] exclusionPath);

        uint AddExclusionProcess(string[] exclusionProcess);

        /// <summary>
        /// Force has no property in this interface. AddForce, RemoveForce and SetForce all take a
        /// bool, and its value cannot be read back through this contract.
        /// </summary>
        uint AddForce(bool force);

        uint AddSharedSignaturesPath(string sharedSignaturesPath);

        uint AddThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions);

        uint AddThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids);

        /// <summary>
        /// Remove methods follow, one for each property except ComputerID, plus Force and
        /// DisableIntrusionPreventionSystem. All single-value ones take a bool instead of the
        /// setting's own type.
        /// </summary>
        uint RemoveAllowDatagramProcessingOnWinServer(bool allowDatagramProcessingOnWinServer);

        uint RemoveAllowNetworkProtectionDownLevel(bool allowNetworkProtectionDownLevel);

        uint RemoveAllowNetworkProtectionOnWinServer(bool allowNetworkProtectionOnWinServer);

        uint RemoveAllowSwitchToAsyncInspection(bool allowSwitchToAsyncInspection);

        /// <summary>
        /// Array-typed settings, except ProxyBypass, take the items themselves on Remove, as this
        /// one does with a string array.
        /// </summary>
        uint RemoveAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions);

        uint RemoveAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions);

        uint RemoveAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids);

        uint RemoveCheckForSignaturesBeforeRunningScan(bool checkForSignaturesBeforeRunningScan);

        /// <summary>
        /// The bool argument here replaces the byte value that the property holds, and what true or
        /// false asks for is left to the implementation.
        /// </summary>
        uint RemoveCloudBlockLevel(bool cloudBlockLevel);

        uint RemoveCloudExtendedTimeout(bool cloudExtendedTimeout);

        uint RemoveControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications);

        uint RemoveControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders);

        uint RemoveDefinitionUpdatesChannel(bool definitionUpdatesChannel);

        uint RemoveDisableArchiveScanning(bool disableArchiveScanning);

        uint RemoveDisableAutoExclusions(bool disableAutoExclusions);

        uint RemoveDisableBehaviorMonitoring(bool disableBehaviorMonitoring);

        uint RemoveDisableBlockAtFirstSeen(bool disableBlockAtFirstSeen);

        uint RemoveDisableCatchupFullScan(bool disableCatchupFullScan);

        uint RemoveDisableCatchupQuickScan(bool disableCatchupQuickScan);

        uint RemoveDisableCpuThrottleOnIdleScans(bool disableCpuThrottleOnIdleScans);

        uint RemoveDisableDatagramProcessing(bool disableDatagramProcessing);

        uint RemoveDisableDnsOverTcpParsing(bool disableDnsOverTcpParsing);

        uint RemoveDisableDnsParsing(bool disableDnsParsing);

        uint RemoveDisableEmailScanning(bool disableEmailScanning);

        uint RemoveDisableFtpParsing(bool disableFtpParsing);

        uint RemoveDisableGradualRelease(bool disableGradualRelease);

        uint RemoveDisableHttpParsing(bool disableHttpParsing);

        uint RemoveDisableInboundConnectionFiltering(bool disableInboundConnectionFiltering);

        /// <summary>
        /// DisableIntrusionPreventionSystem has Remove and Set methods but no property, so like
        /// Force it can be written but not read through this interface.
        /// </summary>
        uint RemoveDisableIntrusionPreventionSystem(bool disableIntrusionPreventionSystem);

        uint RemoveDisableIOAVProtection(bool disableIOAVProtection);

        uint RemoveDisableNetworkProtectionPerfTelemetry(bool disableNetworkProtectionPerfTelemetry);

        uint RemoveDisablePrivacyMode(bool disablePrivacyMode);

        uint RemoveDisableRdpParsing(bool disableRdpParsing);

        uint RemoveDisableRealtimeMonitoring(bool disableRealtimeMonitoring);

        uint RemoveDisableRemovableDriveScanning(bool disableRemovableDriveScanning);

        uint RemoveDisableRestorePoint(bool disableRestorePoint);

        uint RemoveDisableScanningMappedNetworkDrivesForFullScan(bool disableScanningMappedNetworkDrivesForFullScan);

        uint RemoveDisableScanningNetworkFiles(bool disableScanningNetworkFiles);

        uint RemoveDisableScriptScanning(bool disableScriptScanning);

        uint RemoveDisableSshParsing(bool disableSshParsing);

        uint RemoveDisableTDTFeature(bool disableTDTFeature);

        uint RemoveDisableTlsParsing(bool disableTlsParsing);

        uint RemoveEnableControlledFolderAccess(bool enableControlledFolderAccess);

        uint RemoveEnableDnsSinkhole(bool enableDnsSinkhole);

        uint RemoveEnableFileHashComputation(bool enableFileHashComputation);

        uint RemoveEnableFullScanOnBatteryPower(bool enableFullScanOnBatteryPower);

        uint RemoveEnableLowCpuPriority(bool enableLowCpuPriority);

        uint RemoveEnableNetworkProtection(bool enableNetworkProtection);

        uint RemoveEngineUpdatesChannel(bool engineUpdatesChannel);

        /// <summary>
        /// Exclusion lists take the entries to remove as a string array. Whether absent entries are
        /// ignored is not stated.
        /// </summary>
        uint RemoveExclusionExtension(string[] exclusionExtension);

        uint RemoveExclusionIpAddress(string[] exclusionIpAddress);

        uint RemoveExclusionPath(string[] exclusionPath);

        uint RemoveExclusionProcess(string[] exclusionProcess);

        uint RemoveForce(bool force);

        uint RemoveForceUseProxyOnly(bool forceUseProxyOnly);

        uint RemoveHighThreatDefaultAction(bool highThreatDefaultAction);

        uint RemoveLowThreatDefaultAction(bool lowThreatDefaultAction);

        uint RemoveMAPSReporting(bool mAPSReporting);

        uint RemoveMeteredConnectionUpdates(bool meteredConnectionUpdates);

        uint RemoveModerateThreatDefaultAction(bool moderateThreatDefaultAction);

        uint RemovePlatformUpdatesChannel(bool platformUpdatesChannel);

        /// <summary>
        /// Unlike the other list removals, this one takes a bool rather than the bypass entries.
        /// </summary>
        uint RemoveProxyBypass(bool proxyBypass);

        uint RemoveProxyPacUrl(bool proxyPacUrl);

        uint RemoveProxyServer(bool proxyServer);

        uint RemovePUAProtection(bool pUAProtection);

        uint RemoveQuarantinePurgeItemsAfterDelay(bool quarantinePurgeItemsAfterDelay);

        uint RemoveRandomizeScheduleTaskTimes(bool randomizeScheduleTaskTimes);

        uint RemoveRealTimeScanDirection(bool realTimeScanDirection);

        uint RemoveRemediationScheduleDay(bool remediationScheduleDay);

        /// <summary>
        /// This takes a bool, even though the matching Set takes a DateTime and the property is a
        /// TimeSpan.
        /// </summary>
        uint RemoveRemediationScheduleTime(bool remediationScheduleTime);

        uint RemoveReportingAdditionalActionTimeOut(bool reportingAdditionalActionTimeOut);

        uint RemoveReportingCriticalFailureTimeOut(bool reportingCriticalFailureTimeOut);

        uint RemoveReportingNonCriticalTimeOut(bool reportingNonCriticalTimeOut);

        uint RemoveScanAvgCPULoadFactor(bool scanAvgCPULoadFactor);

        uint RemoveScanOnlyIfIdleEnabled(bool scanOnlyIfIdleEnabled);

        uint RemoveScanParameters(bool scanParameters);

        uint RemoveScanPurgeItemsAfterDelay(bool scanPurgeItemsAfterDelay);

        uint RemoveScanScheduleDay(bool scanScheduleDay);

        uint RemoveScanScheduleOffset(bool scanScheduleOffset);

        uint RemoveScanScheduleQuickScanTime(bool scanScheduleQuickScanTime);

        uint RemoveScanScheduleTime(bool scanScheduleTime);

        uint RemoveSchedulerRandomizationTime(bool schedulerRandomizationTime);

        uint RemoveServiceHealthReportInterval(bool serviceHealthReportInterval);

        uint RemoveSevereThreatDefaultAction(bool severeThreatDefaultAction);

        /// <summary>
        /// This takes a bool while AddSharedSignaturesPath and SetSharedSignaturesPath take the
        /// path string.
        /// </summary>
        uint RemoveSharedSignaturesPath(bool sharedSignaturesPath);

        uint RemoveSignatureAuGracePeriod(bool signatureAuGracePeriod);

        uint RemoveSignatureBlobFileSharesSources(bool signatureBlobFileSharesSources);

        uint RemoveSignatureBlobUpdateInterval(bool signatureBlobUpdateInterval);

        uint RemoveSignatureDefinitionUpdateFileSharesSources(bool signatureDefinitionUpdateFileSharesSources);

        uint RemoveSignatureDisableUpdateOnStartupWithoutEngine(bool signatureDisableUpdateOnStartupWithoutEngine);

        uint RemoveSignatureFallbackOrder(bool signatureFallbackOrder);

        uint RemoveSignatureFirstAuGracePeriod(bool signatureFirstAuGracePeriod);

        uint RemoveSignatureScheduleDay(bool signatureScheduleDay);

        uint RemoveSignatureScheduleTime(bool signatureScheduleTime);

        uint RemoveSignatureUpdateCatchupInterval(bool signatureUpdateCatchupInterval);

        uint RemoveSignatureUpdateInterval(bool signatureUpdateInterval);

        uint RemoveSubmitSamplesConsent(bool submitSamplesConsent);

        /// <summary>
        /// Threat-ID removals take arrays of their element types, bytes for actions and longs for
        /// ids, as separate calls.
        /// </summary>
        uint RemoveThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions);

        uint RemoveThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids);

        uint RemoveThrottleForScheduledScanOnly(bool throttleForScheduledScanOnly);

        uint RemoveTrustLabelProtectionStatus(bool trustLabelProtectionStatus);

        uint RemoveUILockdown(bool uILockdown);

        uint RemoveUnknownThreatDefaultAction(bool unknownThreatDefaultAction);

        /// <summary>
        /// Set methods follow, one for each property except ComputerID, plus Force and
        /// DisableIntrusionPreventionSystem. Each takes a new value and returns a uint. Whether the
        /// matching property shows the new value afterwards is not part of this contract.
        /// </summary>
        uint SetAllowDatagramProcessingOnWinServer(bool allowDatagramProcessingOnWinServer);

        uint SetAllowNetworkProtectionDownLevel(bool allowNetworkProtectionDownLevel);

        uint SetAllowNetworkProtectionOnWinServer(bool allowNetworkProtectionOnWinServer);

        uint SetAllowSwitchToAsyncInspection(bool allowSwitchToAsyncInspection);

        uint SetAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions);

        uint SetAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions);

        uint SetAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids);

        uint SetCheckForSignaturesBeforeRunningScan(bool checkForSignaturesBeforeRunningScan);

        /// <summary>
        /// Set takes the byte value itself, unlike RemoveCloudBlockLevel.
        /// </summary>
        uint SetCloudBlockLevel(byte cloudBlockLevel);

        uint SetCloudExtendedTimeout(uint cloudExtendedTimeout);

        uint SetControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications);

        uint SetControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders);

        uint SetDefinitionUpdatesChannel(byte definitionUpdatesChannel);

        uint SetDisableArchiveScanning(bool disableArchiveScanning);

        uint SetDisableAutoExclusions(bool disableAutoExclusions);

        uint SetDisableBehaviorMonitoring(bool disableBehaviorMonitoring);

        uint SetDisableBlockAtFirstSeen(bool disableBlockAtFirstSeen);

        uint SetDisableCatchupFullScan(bool disableCatchupFullScan);

        uint SetDisableCatchupQuickScan(bool disableCatchupQuickScan);

        uint SetDisableCpuThrottleOnIdleScans(bool disableCpuThrottleOnIdleScans);

        uint SetDisableDatagramProcessing(bool disableDatagramProcessing);

        uint SetDisableDnsOverTcpParsing(bool disableDnsOverTcpParsing);

        uint SetDisableDnsParsing(bool disableDnsParsing);

        uint SetDisableEmailScanning(bool disableEmailScanning);

        uint SetDisableFtpParsing(bool disableFtpParsing);

        uint SetDisableGradualRelease(bool disableGradualRelease);

        uint SetDisableHttpParsing(bool disableHttpParsing);

        uint SetDisableInboundConnectionFiltering(bool disableInboundConnectionFiltering);

        /// <summary>
        /// This Set has no matching property to read back.
        /// </summary>
        uint SetDisableIntrusionPreventionSystem(bool disableIntrusionPreventionSystem);

        uint SetDisableIOAVProtection(bool disableIOAVProtection);

        uint SetDisableNetworkProtectionPerfTelemetry(bool disableNetworkProtectionPerfTelemetry);

        uint SetDisablePrivacyMode(bool disablePrivacyMode);

        uint SetDisableRdpParsing(bool disableRdpParsing);

        uint SetDisableRealtimeMonitoring(bool disableRealtimeMonitoring);

        uint SetDisableRemovableDriveScanning(bool disableRemovableDriveScanning);

        uint SetDisableRestorePoint(bool disableRestorePoint);

        uint SetDisableScanningMappedNetworkDrivesForFullScan(bool disableScanningMappedNetworkDrivesForFullScan);

        uint SetDisableScanningNetworkFiles(bool disableScanningNetworkFiles);

        uint SetDisableScriptScanning(bool disableScriptScanning);

        uint SetDisableSshParsing(bool disableSshParsing);

        uint SetDisableTDTFeature(bool disableTDTFeature);

        uint SetDisableTlsParsing(bool disableTlsParsing);

        /// <summary>
        /// Set takes a byte here, not a bool, matching the property type.
        /// </summary>
        uint SetEnableControlledFolderAccess(byte enableControlledFolderAccess);

        uint SetEnableDnsSinkhole(bool enableDnsSinkhole);

        uint SetEnableFileHashComputation(bool enableFileHashComputation);

        uint SetEnableFullScanOnBatteryPower(bool enableFullScanOnBatteryPower);

        uint SetEnableLowCpuPriority(bool enableLowCpuPriority);

        uint SetEnableNetworkProtection(byte enableNetworkProtection);

        uint SetEngineUpdatesChannel(byte engineUpdatesChannel);

        uint SetExclusionExtension(string[] exclusionExtension);

        uint SetExclusionIpAddress(string[] exclusionIpAddress);

        uint SetExclusionPath(string[] exclusionPath);

        uint SetExclusionProcess(string[] exclusionProcess);

        /// <summary>
        /// SetForce, like AddForce and RemoveForce, takes a bool for a setting with no property.
        /// </summary>
        uint SetForce(bool force);

        uint SetForceUseProxyOnly(bool forceUseProxyOnly);

        uint SetHighThreatDefaultAction(byte highThreatDefaultAction);

        uint SetLowThreatDefaultAction(byte lowThreatDefaultAction);

        uint SetMAPSReporting(byte mAPSReporting);

        uint SetMeteredConnectionUpdates(bool meteredConnectionUpdates);

        uint SetModerateThreatDefaultAction(byte moderateThreatDefaultAction);

        uint SetPlatformUpdatesChannel(byte platformUpdatesChannel);

        /// <summary>
        /// This is the only method taking ProxyBypass entries, so callers pass the full array.
        /// </summary>
        uint SetProxyBypass(string[] proxyBypass);

        uint SetProxyPacUrl(string proxyPacUrl);

        uint SetProxyServer(string proxyServer);

        uint SetPUAProtection(byte pUAProtection);

        uint SetQuarantinePurgeItemsAfterDelay(uint quarantinePurgeItemsAfterDelay);

        uint SetRandomizeScheduleTaskTimes(bool randomizeScheduleTaskTimes);

        uint SetRealTimeScanDirection(byte realTimeScanDirection);

        uint SetRemediationScheduleDay(byte remediationScheduleDay);

        /// <summary>
        /// This takes a DateTime for a TimeSpan property, so callers convert before calling.
        /// </summary>
        uint SetRemediationScheduleTime(DateTime remediationScheduleTime);

        uint SetReportingAdditionalActionTimeOut(uint reportingAdditionalActionTimeOut);

        uint SetReportingCriticalFailureTimeOut(uint reportingCriticalFailureTimeOut);

        uint SetReportingNonCriticalTimeOut(uint reportingNonCriticalTimeOut);

        uint SetScanAvgCPULoadFactor(byte scanAvgCPULoadFactor);

        uint SetScanOnlyIfIdleEnabled(bool scanOnlyIfIdleEnabled);

        uint SetScanParameters(byte scanParameters);

        uint SetScanPurgeItemsAfterDelay(uint scanPurgeItemsAfterDelay);

        uint SetScanScheduleDay(byte scanScheduleDay);

        uint SetScanScheduleOffset(uint scanScheduleOffset);

        /// <summary>
        /// Both scan schedule setters take a DateTime while their properties are TimeSpan values.
        /// </summary>
        uint SetScanScheduleQuickScanTime(DateTime scanScheduleQuickScanTime);

        uint SetScanScheduleTime(DateTime scanScheduleTime);

        uint SetSchedulerRandomizationTime(uint schedulerRandomizationTime);

        uint SetServiceHealthReportInterval(uint serviceHealthReportInterval);

        uint SetSevereThreatDefaultAction(byte severeThreatDefaultAction);

        uint SetSharedSignaturesPath(string sharedSignaturesPath);

        uint SetSignatureAuGracePeriod(uint signatureAuGracePeriod);

        uint SetSignatureBlobFileSharesSources(string signatureBlobFileSharesSources);

        uint SetSignatureBlobUpdateInterval(uint signatureBlobUpdateInterval);

        uint SetSignatureDefinitionUpdateFileSharesSources(string signatureDefinitionUpdateFileSharesSources);

        uint SetSignatureDisableUpdateOnStartupWithoutEngine(bool signatureDisableUpdateOnStartupWithoutEngine);

        uint SetSignatureFallbackOrder(string signatureFallbackOrder);

        uint SetSignatureFirstAuGracePeriod(uint signatureFirstAuGracePeriod);

        uint SetSignatureScheduleDay(byte signatureScheduleDay);

        /// <summary>
        /// This takes a DateTime for the TimeSpan SignatureScheduleTime property.
        /// </summary>
        uint SetSignatureScheduleTime(DateTime signatureScheduleTime);

        uint SetSignatureUpdateCatchupInterval(uint signatureUpdateCatchupInterval);

        uint SetSignatureUpdateInterval(uint signatureUpdateInterval);

        uint SetSubmitSamplesConsent(byte submitSamplesConsent);

        /// <summary>
        /// The action and id arrays are set by two separate calls, so a caller wanting them
        /// consistent must make both.
        /// </summary>
        uint SetThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions);

        uint SetThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids);

        uint SetThrottleForScheduledScanOnly(bool throttleForScheduledScanOnly);

        uint SetTrustLabelProtectionStatus(uint trustLabelProtectionStatus);

        uint SetUILockdown(bool uILockdown);

        /// <summary>
        /// Like the other threat default actions, this takes a byte, while its Remove method takes
        /// a bool.
        /// </summary>
        uint SetUnknownThreatDefaultAction(byte unknownThreatDefaultAction);
    }
}
