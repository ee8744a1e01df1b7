using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.LauncherWrapper
{
    /// <summary>
    /// This interface acts as a wrapper over the UWP Launcher 
    /// </summary>
    public interface ILauncherWrapper
    {
        /// <summary>
        /// This method launches uri
        /// </summary>
        /// <param name="uri">The URI with the arguments of Hub to be launched</param>
        /// <param name="cancellationToken">cancellation token to cancel the operation</param>
        /// <returns>Success flag true on success or false on failure</returns>
        Task<bool> LaunchUriAsync(Uri uri, CancellationToken cancellationToken);

        /// <summary>
        /// Checks if the <paramref name="packageFamilyName"/> is registed for activation using URI
        /// </summary>
        /// <param name="launchUri">Launch URI to be checked</param>
        /// <param name="packageFamilyName">Package Family name of the APP to be checked</param>
        /// <returns>True if registered, else False</returns>
        Task<bool> CanLaunchUriAsync(string launchUri, string packageFamilyName);
    }
}
