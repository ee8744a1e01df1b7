using EvviNo.Hub.SfdAgent.Deployment;

namespace EvviNo.Hub.SfdAgent.Downloader
{
    /// <summary>
    /// Handles load and initialize for the IDownloader instance.
    /// </summary>
    public class DownloaderResolver
    {
        private readonly Adaptiva.Downloader adaptivaDownloader;
        private readonly Nomad.Downloader nomadDownloader;
        private readonly BITS.Downloader bitsDownloader;
        private readonly RSFtp.Downloader rsFtpDownloader;

        /// <summary>
        /// The class that provides the implementation of the IDownloader interface
        /// </summary>
        public DownloaderResolver(BITS.Downloader bitsDownloader, Adaptiva.Downloader adaptivaDownloader, Nomad.Downloader nomadDownloader, RSFtp.Downloader rsFtpDownloader)
        {
            this.bitsDownloader = bitsDownloader;
            this.adaptivaDownloader = adaptivaDownloader;
            this.nomadDownloader = nomadDownloader;
            this.rsFtpDownloader = rsFtpDownloader;
        }

        /// <summary>
        /// Loads and initializes the downstream file system IDownloader instance.
        /// Nomad is the highest priority, followed by Adaptiva, then BITS.
        /// </summary>
        /// <param name="logger">The deployment logger.</param>
        /// <param name="downloader">The IDownloader interface for the appropriate implemented P2P client.</param>
        public void ResolveDownstreamDownloader(IDeploymentLogger logger, out IDownloader downloader)
        {
            if (nomadDownloader?.IsActive == true)
            {
                logger?.Log(0, "(NomadClient) Transport: P2P");
                downloader = nomadDownloader;
            }
            else if (adaptivaDownloader?.IsActive == true)
            {
                logger?.Log(0, "(AdaptivaClient) Transport: P2P");
                downloader = adaptivaDownloader;
            }
            else
            {
                logger?.Log(0, "External P2P client isn't available or activated.");
                logger?.Log(0, "Transport: BITS");
                downloader = bitsDownloader;
            }
        }

        /// <summary>
        /// Loads and initializes the upstream file system IDownloader instance.
        /// </summary>
        /// <param name="logger">The deployment logger.</param>
        /// <param name="downloader">The IDownloader interface for the upstream file transfer client.</param>
        public void ResolveUpstreamDownloader(IDeploymentLogger logger, out IDownloader downloader)
        {
            logger?.Log(0, "(Upstream downloader) Transport: RSFtp");
            downloader = rsFtpDownloader;
        }
    }
}
