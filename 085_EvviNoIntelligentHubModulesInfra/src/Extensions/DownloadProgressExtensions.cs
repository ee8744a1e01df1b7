/*
 * Derives a download percentage and an install status from a hub download progress report. The
 * percentage depends on a status the caller has already derived and passes in, so that status is
 * worked out first.
 */
using EvviNo.Hub.HubApi.Apps;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class DownloadProgressExtensions
    {
        public static double GetDownloadProgress(this DownloadProgress downloadProgress, ApplicationInstallStatus applicationInstallStatus)
        {
            if (applicationInstallStatus.Equals(ApplicationInstallStatus.Downloaded))
            {
                return 100.00;
            }

            // While the status is Downloading, 25 of 200 bytes gives 12.5; a zero or negative
            // count on either side gives 0, which also avoids dividing by zero.
            return !applicationInstallStatus.Equals(ApplicationInstallStatus.Downloading) ? 0.00 : (downloadProgress.BytesTransferred > 0 && downloadProgress.BytesTotal > 0 ? (double)downloadProgress.BytesTransferred / downloadProgress.BytesTotal * 100 : 0.00);
        }

        public static ApplicationInstallStatus GetStatus(this DownloadProgress downloadProgress, bool isInstalled)
        {
            switch (downloadProgress.State)
            {
                case DownloadState.DownloadFailed:
                    return ApplicationInstallStatus.DownloadFailed;
                case DownloadState.DownloadQueued:
                    // Once the app is installed, queued and succeeded downloads read NotInstalled;
                    // a failed download reads DownloadFailed either way.
                    return isInstalled ? ApplicationInstallStatus.NotInstalled : ApplicationInstallStatus.Downloading;
                case DownloadState.DownloadSucceeded:
                    return isInstalled ? ApplicationInstallStatus.NotInstalled : ApplicationInstallStatus.Downloaded;
            }
            return ApplicationInstallStatus.NotInstalled;
        }
    }
}
