using System;
using System.Globalization;
using System.Linq;

using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Powershell;

using Microsoft.Extensions.Logging;

namespace VELVEREN.Windows.SystemAndSecurity.Defender
{
    /// <summary>
    /// Configures Windows Defender through its PowerShell module (Set-MpPreference, Get-MpComputerStatus).
    /// </summary>
    public class WindowsDefenderConfiguration : IWindowsDefenderConfiguration
    {
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        private readonly ILogger<WindowsDefenderConfiguration> logger;

        public WindowsDefenderConfiguration(IPowershellExecutionHelper powershellExecutionHelper, ILogger<WindowsDefenderConfiguration> logger)
        {
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.logger = logger;
        }

        public void DisableArchiveScanning(bool inputParameter) => SetPreference("DisableArchiveScanning", inputParameter);

        public void DisableBehaviorMonitoring(bool inputParameter) => SetPreference("DisableBehaviorMonitoring", inputParameter);

        public void DisableCatchupFullScan(bool inputParameter) => SetPreference("DisableCatchupFullScan", inputParameter);

        public void DisableCatchupQuickScan(bool inputParameter) => SetPreference("DisableCatchupQuickScan", inputParameter);

        public void DisableEmailScanning(bool inputParameter) => SetPreference("DisableEmailScanning", inputParameter);

        public void DisableIntrusionPreventionSystem(bool inputParameter) => SetPreference("DisableIntrusionPreventionSystem", inputParameter);

        public void DisablePrivacyMode(bool inputParameter) => SetPreference("DisablePrivacyMode", inputParameter);

        public void DisableRealTimeMonitoring(bool inputParameter) => SetPreference("DisableRealtimeMonitoring", inputParameter);

        public void DisableRemovableDriveScanning(bool inputParameter) => SetPreference("DisableRemovableDriveScanning", inputParameter);

        public void DisableScanningMappedNetworkDrivesForFullScan(bool inputParameter) => SetPreference("DisableScanningMappedNetworkDrivesForFullScan", inputParameter);

        public bool EnableDefender()
        {
            DisableRealTimeMonitoring(false);
            return IsDefenderEnabled();
        }

        public void ExclusionExtension(string[] inputParameter) => SetPreference("ExclusionExtension", inputParameter);

        public void ExclusionPath(string[] inputParameter) => SetPreference("ExclusionPath", inputParameter);

        public void ExclusionProcess(string[] inputParameter) => SetPreference("ExclusionProcess", inputParameter);

        public string GetComputerId() => Run("(Get-MpComputerStatus).ComputerID")?.PsObjects.FirstOrDefault()?.BaseObject?.ToString();

        public void HighThreatDefaultAction(int inputParameter) => SetPreference("HighThreatDefaultAction", inputParameter);

        public bool IsDefenderEnabled()
        {
            var result = Run("(Get-MpComputerStatus).AntivirusEnabled");
            return result?.ExecutionStatus == ExecutionStatus.Success && result.PsObjects.Any(o => o?.BaseObject is bool enabled && enabled);
        }

        public bool IsThirdPartyAntiVirusRunning()
        {
            // Security Center lists every registered antivirus; bit 0x1000 of productState marks an active one.
            var result = Run("Get-CimInstance -Namespace root/SecurityCenter2 -ClassName AntiVirusProduct | Where-Object { $_.displayName -notlike '*Defender*' -and ($_.productState -band 0x1000) } | ForEach-Object { $_.displayName }");
            return result?.ExecutionStatus == ExecutionStatus.Success && result.PsObjects.Count > 0;
        }

        public void LowThreatDefaultAction(int inputParameter) => SetPreference("LowThreatDefaultAction", inputParameter);

        public void ModerateThreatDefaultAction(int inputParameter) => SetPreference("ModerateThreatDefaultAction", inputParameter);

        public void QuarantinePurgeItemsAfterDelay(int inputParameter) => SetPreference("QuarantinePurgeItemsAfterDelay", inputParameter);

        public void RemediationScheduleDay(int inputParameter) => SetPreference("RemediationScheduleDay", inputParameter);

        public void RemediationScheduleTime(DateTime inputTime) => SetPreference("RemediationScheduleTime", inputTime);

        public void ScanAvgCpuLoadFactor(int inputParameter) => SetPreference("ScanAvgCPULoadFactor", inputParameter);

        public void ScanOnlyIfIdleEnabled(bool inputParameter) => SetPreference("ScanOnlyIfIdleEnabled", inputParameter);

        public void SetFullScanSchedulerTrigger(int scanDay, DateTime scanTime)
        {
            SetPreference("ScanParameters", 2);
            SetPreference("ScanScheduleDay", scanDay);
            SetPreference("ScanScheduleTime", scanTime);
        }

        public void SetQuickScanSchedulerTrigger(int scanDay, DateTime scanTime)
        {
            SetPreference("ScanParameters", 1);
            SetPreference("ScanScheduleDay", scanDay);
            SetPreference("ScanScheduleQuickScanTime", scanTime);
        }

        public void SetSignatureUpdateSchedulerTrigger(int updateDay, DateTime upDateTime)
        {
            SetPreference("SignatureScheduleDay", updateDay);
            SetPreference("SignatureScheduleTime", upDateTime);
        }

        public void SevereThreatDefaultAction(int inputParameter) => SetPreference("SevereThreatDefaultAction", inputParameter);

        public void UiLockdown(bool inputParameter) => SetPreference("UILockdown", inputParameter);

        public void UnknownThreatDefaultAction(int inputParameter) => SetPreference("UnknownThreatDefaultAction", inputParameter);

        private void SetPreference(string name, object value)
        {
            string argument = value switch
            {
                bool flag => flag ? "$true" : "$false",
                int number => number.ToString(CultureInfo.InvariantCulture),
                DateTime time => "'" + time.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'",
                string[] items => items.Length == 0 ? "@()" : string.Join(",", items.Select(item => "'" + PowershellExecutionHelper.EscapeSingleQuotes(item) + "'")),
                _ => Convert.ToString(value, CultureInfo.InvariantCulture)
            };

            var result = Run($"Set-MpPreference -{name} {argument}");
            if (result?.ExecutionStatus != ExecutionStatus.Success)
            {
                logger.LogError("Set-MpPreference -{Name} failed.", name);
            }
        }

        private PowershellExecutionResult Run(string command)
        {
            try
            {
                return powershellExecutionHelper.ExecutePowershellAsync(command, 60).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Windows Defender command failed: {Command}", command);
                return null;
            }
        }
    }
}
