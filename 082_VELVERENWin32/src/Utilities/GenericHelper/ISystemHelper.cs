/*
 * System and server queries: server name and version, uninstall commands, Windows release and OS
 * major version, OS and process bitness, and logon and session checks.
 */
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows.Forms.VisualStyles;

namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface ISystemHelper
    {
        string  GetServerName();

        /// <summary>
        /// Takes only a display name, while GetUninstallCommand also needs the registry keyPath.
        /// </summary>
        string GetUninstallCommand32Or64(string productDisplayName);

        string GetUninstallCommand(string productDisplayName, string keyPath);

		Task<string> GetServerVersionAsync();

		void UninstallProgram(string programName);

		Task StoreServerVersionAsync(string serverVersion);

		void ReplaceNativeEnrollmentShortcut();

		int GetWindowsReleaseId();

		/// <summary>
		/// Takes both versions as strings, so the caller supplies the server version, for example
		/// from GetServerVersionAsync.
		/// </summary>
		bool IsFeatureSupportedOnServer(string serverVersion, string supportedVersion);

        bool IsLoggedOn();

        bool CheckForActiveSesion();

        string GetDeviceIdAlgorithm();

        bool Is64BitOperatingSystem();

        bool Is64BitProcess();

        int GetOsVersionMajor();
    }
}
