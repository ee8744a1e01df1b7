using System;

namespace VELVEREN.Windows.SystemAndSecurity.Defender
{
    /// <summary>
    /// Windows provides Virus and Threat Protection (also known as Windows Defender), a set of apps and tools that help protect customers against malicious software.
    /// There are two ways to configure Windows Defender: per-device, and through Group Policy. To access the Group Policy settings, download the Administrative Template (.admx) files, 
    /// and ensure the .admx files shipped with the OS are not overwritten during the process. A complete reference of all Windows Defender settings is available at 
    /// http://go.microsoft.com/fwlink/p/?LinkId=296465. For the configurations in .Admx files these can be enforced by using PowerShell modules.
    /// </summary>
    public interface IWindowsDefenderConfiguration
    {
        void DisableArchiveScanning(bool inputParameter);

        void DisableBehaviorMonitoring(bool inputParameter);

        /// <summary>
        ///     <para>Do not run a scan that was missed.</para>
        /// </summary>
        void DisableCatchupFullScan(bool inputParameter);

        /// <summary>
        ///     <para>Do not run a quick scan that was missed.</para>
        /// </summary>
        void DisableCatchupQuickScan(bool inputParameter);
        void DisableEmailScanning(bool inputParameter);
        void DisableIntrusionPreventionSystem(bool inputParameter);
        void DisablePrivacyMode(bool inputParameter);
        void DisableRealTimeMonitoring(bool inputParameter);
        void DisableRemovableDriveScanning(bool inputParameter);
        void DisableScanningMappedNetworkDrivesForFullScan(bool inputParameter);
        bool EnableDefender();
        void ExclusionExtension(string[] inputParameter);

        void ExclusionPath(string[] inputParameter);

        void ExclusionProcess(string[] inputParameter);
        string GetComputerId();

        /// <summary>
        ///     <para>reaction  of the system to the detection of a threat</para>
        /// </summary>
        void HighThreatDefaultAction(int inputParameter);

        bool IsDefenderEnabled();

        bool IsThirdPartyAntiVirusRunning();

        /// <summary>
        ///     <para>reaction  of the system to the detection of a threat</para>
        /// </summary>
        void LowThreatDefaultAction(int inputParameter);

        /// <summary>
        ///     <para>reaction  of the system to the detection of a threat</para>
        /// </summary>
        void ModerateThreatDefaultAction(int inputParameter);

        /// <summary>
        ///     <para>Specifies the amount of days to keep an item in quarantine before removing it.</para>
        /// </summary>
        void QuarantinePurgeItemsAfterDelay(int inputParameter);

        void RemediationScheduleDay(int inputParameter);

        void RemediationScheduleTime(DateTime inputTime);

        void ScanAvgCpuLoadFactor(int inputParameter);

        void ScanOnlyIfIdleEnabled(bool inputParameter);

        /// <summary>
        ///     <para>Specify the day and time to run a scan.  </para>
        ///     <para>0---everyday</para>
        /// </summary>
        void SetFullScanSchedulerTrigger(int scanDay, DateTime scanTime);

        void SetQuickScanSchedulerTrigger(int scanDay, DateTime scanTime);
        void SetSignatureUpdateSchedulerTrigger(int updateDay, DateTime upDateTime);

        /// <summary>
        ///     <para>reaction  of the system to the detection of a threat</para>
        /// </summary>
        void SevereThreatDefaultAction(int inputParameter);

        /// <summary>
        ///     <para>Prevent users from making changes to Microsoft Antimalware configuration through Windows Security app.</para>
        /// </summary>
        void UiLockdown(bool inputParameter);

        /// <summary>
        ///     <para>reaction  of the system to the detection of a threat</para>
        /// </summary>
        void UnknownThreatDefaultAction(int inputParameter);
    }
}
