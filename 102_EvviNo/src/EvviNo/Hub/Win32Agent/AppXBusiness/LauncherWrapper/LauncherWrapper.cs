namespace EvviNo.Hub.Win32Agent.AppXBusiness.LauncherWrapper
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.System;

    public class LauncherWrapper : ILauncherWrapper
    {
        /// <summary>
        /// Launches the given Uri.
        /// </summary>
        /// <param name="uri">The Uri to launch.</param>
        /// <param name="cancellationToken">The cancellation token of the Uri to launch.</param>
        /// <returns>True if the Uri was launched, otherwise false.</returns>
        public Task<bool> LaunchUriAsync(Uri uri, CancellationToken cancellationToken) =>
            Windows.System.Launcher.LaunchUriAsync(uri).AsTask(cancellationToken);

        /// <summary>
        /// This API checks whether the given uri host name can be launched by referenced application package family name
        /// </summary>
        /// <returns>True or False on whether it can launch uri</returns>
        public async Task<bool> CanLaunchUriAsync(string launchUri, string packageFamilyName)
        {
            LaunchQuerySupportStatus launchStatus = await Launcher.QueryUriSupportAsync(new Uri(launchUri), LaunchQuerySupportType.Uri, packageFamilyName);
            return launchStatus == LaunchQuerySupportStatus.Available;
        }

    }
}
