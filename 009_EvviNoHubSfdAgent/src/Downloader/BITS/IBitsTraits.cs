namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    /// <summary>
    /// Defines functional values of the BITS subsystem
    /// </summary>
    public interface IBitsTraits
    {
        /// <summary>
        /// Indicates whether the BITS download is forced to HTTP GET mode (no resume)
        /// </summary>
        bool IsHttpGetOnly
        {
            get; set;
        }

        /// <summary>
        /// Retrieves the minimum retry delay between two connection attempts in seconds. Defaults to 180 seconds.
        /// </summary>
        uint MinimumRetryDelay
        {
            get;
        }

        /// <summary>
        /// Retrieves the timeout value in seconds that a job can be left in TRANSIENT_ERROR state. Defaults to 8261 hours (~11 month).
        /// </summary>
        uint NoProgressTimeout
        {
            get;
        }

        /// <summary>
        /// Retrieved the time in seconds to allow threads to poll for changes. Defaults to 30 Seconds.
        /// </summary>
        int PollInterval
        {
            get;
        }

        /// <summary>
        /// Gets the BITS job priority.
        /// </summary>
        BITSReference1_5.BG_JOB_PRIORITY Priority { get; }

        /// <summary>
        /// Gets the list of proxy providers and the IP address range to bypass proxy.
        /// </summary>
        /// <param name="proxyList">Returns the list of proxy providers.</param>
        /// <param name="proxyBypassList">Returns the IP address ranges that should bypass proxy.</param>
        BITSReference1_5.BG_JOB_PROXY_USAGE GetProxySettings(out string proxyList, out string proxyBypassList);
    }
}
