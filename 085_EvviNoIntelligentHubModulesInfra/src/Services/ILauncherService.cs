using System;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Starts a given process
    /// </summary>
    public interface ILauncherService
    {
        /// <summary>
        /// Method to check if the hub is installed on native apps.
        /// </summary>
        /// <returns></returns>
        Task<bool> IsAppInstalled(int appType);

        /// <summary>
        /// Returns if app specified by protocol string is installed on the device
        /// This can be used to confirm if hub is installed or not.
        /// </summary>
        /// <param name="protocol"></param>
        Task<bool> IsAppInstalledAsync(string protocol);

        /// <summary>
        /// Launches the given URI using the default application.
        /// </summary>
        /// <param name="uri"></param>
        Task LaunchUriAsync(Uri uri);

        /// <summary>
        /// Method to launch a specified uri irrespective of default app association.
        /// Using fallback URI , specified app can be forced launched if available or the default associated app will be launched.
        /// Using .Net natively only is not enough to launch apps forcefully.
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="launchOptions"></param>
        /// <returns></returns>
        Task LaunchUriAsync(Uri uri, LaunchOptions launchOptions);

        /// <summary>
        /// Method to determine if URI scheme is handled on the system.
        /// </summary>
        /// <param name="launchUri"></param>
        /// <returns></returns>
        Task<bool> CanLaunchUriAsync(Uri launchUri);

        /// <summary>
        /// Launches a given file.
        /// </summary>
        /// <param name="filename"></param>
        Task LaunchFileAsync(string filename);
        /// <summary>
        /// filename is taken relative to relativeFolderPath.
        /// </summary>
        Task LaunchFileAsync(string filename, string relativeFolderPath);
        /// <summary>
        /// Runs synchronously, with no way to await the process.
        /// </summary>
        void LaunchExecutable(string filePath, string arguments);
        /// <summary>
        /// Opens the resource path through the system shell.
        /// </summary>
        void LaunchResourceWithExplorer(string resourcePath, string arguments = "");
    }
}
