using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public interface ISfdUtility
    {
        string GetSfdVersionFromRegistry();

        Task<Version> GetInstalledSfdVersionAsync();

        Task<bool> IsSfdDeliveryViaHubEnabledAsync();

        Version GetSfdUpdateInstallerVersion();

        Version GetBundledSfdInstallerVersion();

        string GetBundledSfdInstallerFilePath();

        string GetSfdLastDeploymentLogPath(string productCode);

        Task UninstallSfdAsync();

        bool IsStageBasedFlowEnabled();
    }
}
