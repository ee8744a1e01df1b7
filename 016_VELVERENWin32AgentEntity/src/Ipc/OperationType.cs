namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    /// <summary>
    /// All IPC operatons.
    /// </summary>
    public enum OperationType
    {
        /// <summary>Represents to execute powershell script/command with failed product what need to installed.</summary>
        PowershellProductExecution,

        /// <summary>Represents hub UI install request.</summary>
        HubUiInstallRequest,

        /// <summary>Represents hub UI launch request.</summary>
        HubUiLaunch,

        /// <summary>Represents hub UI install with admin privileges request.</summary>
        HubUiInstallWithAdminPrivileges,

        /// <summary>Represents to check is hub latest pace installed in the machine.</summary>
        IsHubUiInstalledWithLatest,

        /// <summary>
        /// Represents to check newest hub version installed in the machine.
        /// </summary>
        HubUiVersion,
        InstallAgentUiStatus,
        LaunchProcessAndMonitorOutput,
        // Names the callers use for the members above.
        Default = PowershellProductExecution,
        Install = HubUiInstallRequest,
        InstallAgentUi = HubUiInstallRequest,
        LaunchHubUiApp = HubUiLaunch,
        LaunchEvtetoIntelligentHub = HubUiLaunch,
        InstallHubUiWithAdminPrivileges = HubUiInstallWithAdminPrivileges,
        IsHubUiInstalledWithLatestVersion = IsHubUiInstalledWithLatest,
        GetHubUiVersion = HubUiVersion,
        GetHubUiInstalledVersion = HubUiVersion,
    }
}
