/*
 * Supplies install, data, log, executable and tool paths as read-only properties. Its methods
 * resolve other paths when called: the system and Windows directories, the temp folder, LGPO, and
 * installed software located by file name or upgrade code.
 */
namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface IPathHelper
    {
        string InstallPath { get; }
        string AgentBinaryPath { get; }
        string SfdBinaryPath { get; }
        string SfdUpdateFilePath { get; }
        string SfdUpdatesFolder { get; }
        string AgentBinaryNet462Path { get; }
        string IpcExecutablePath { get; }
        string NativeEnrollmentExecutablePath { get; }
        string HealthMonitorBinaryPath { get; }
        string ServicePath { get; }
        string TempPath { get; }
        string AgentLogsPath { get; }
        string AgentDataPath { get; }
        string HubDbFilePath { get; }
        string UserDataPath { get; }
        string CommonDataPath { get; }
        string AgentCommonDataPath { get; }
        string ResourcesPath { get; }
        string HubUiPackagePath { get; }
        string AgentUpdatesPath { get; }
        string AgentUpdaterPath { get; }
        string AgentUpdaterExePath { get; }

        /// <summary>
        /// PowerShell paths: separate 64-bit and x86 executor entries, plus a 64-bit path for use
        /// from a 32-bit process.
        /// </summary>
        string PowershellExecutionTempSciptDirectory { get; }
        string PowershellExecutor64ExePath { get; }
        string PowershellExecutor86ExePath { get; }
        string ExecutorFullPath { get; }
        string WindowsPowershellExecutorDefaultPath { get; }
        string WindowsPowershellExecutor64bitPathFor32bitProcessPath { get; }
        string NativeComSpecPath { get; }
        string DbFilePath { get; }
        string SqliteDbFilePath { get; }
        string OutlookProfilePath { get; }
        /// <summary>
        /// LGPOPath is a property and GetLGPOPath is a method, and both return a string path.
        /// </summary>
        string LGPOPath { get; }
        string CacheFolderPath { get; }
        string ProductsJobLogsPath { get; }
        string SfdDeployCmdPath { get; }
        string BaselineLogsPath { get; }
        string TelemetryComponentProgramDataDirectory { get; }

        string GetAppManagerPath();

        string GetCommandProcesserPath();

        string GetPathForInstalledSoftware(string fileName);

        /// <summary>
        /// Both of these take an upgrade code. One returns the installed location, and the other
        /// returns the product code, as IHelper.GetProductCode also does.
        /// </summary>
        string GetPathOfInstalledSoftware(string upgradeCode);

        string GetProductCodeByUpgradeCode(string upgradeCode);

        string GetSystemDirectoryPath();

        string GetWindowsDirectoryPath();

        /// <summary>
        /// A method that sits alongside the TempPath property, and both return strings.
        /// </summary>
        string TempFolderPath();

        string GetLGPOPath();
    }
}
