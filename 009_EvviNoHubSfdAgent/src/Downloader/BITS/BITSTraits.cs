using BITSReference1_5;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    /// <summary>
    /// Default implementation of IBitsTraits.
    /// This is not a singleton class: custom traits can also be instantiated.
    /// </summary>
    public class BitsTraits : IBitsTraits
    {
        public static readonly IBitsTraits Traits = new BitsTraits();

        /// <summary>
        /// Gets: no progress timeout.
        /// </summary>
        public uint NoProgressTimeout { get; } = 60;

        /// <summary>
        /// Gets: minimum retry delay.
        /// </summary>
        public uint MinimumRetryDelay { get; } = 5;

        /// <summary>
        /// Gets: poll interval.
        /// </summary>
        public int PollInterval { get; } = 2500; // Millisecond

        #region cttor

        /// <summary>
        /// Instantiate a BITS traits object.
        /// </summary>
        /// <param name="noProgressTimeout">Timeout when no progress is made, in seconds</param>
        /// <param name="minimumRetryDelay">The minimum retry delay</param>
        /// <param name="priority">Bits job priority</param>
        /// <param name="pollInterval">Polling interval, in milliseconds</param>
        /// <param name="httpGetOnly">Flag to indicate whether the BITS job only makes http get requests</param>
        public BitsTraits(uint noProgressTimeout, uint minimumRetryDelay, BG_JOB_PRIORITY priority, int pollInterval, bool httpGetOnly)
        {
            this.NoProgressTimeout = noProgressTimeout;
            this.MinimumRetryDelay = minimumRetryDelay;
            this.Priority = priority;
            this.PollInterval = pollInterval;

            this.IsHttpGetOnly = httpGetOnly;
        }

        /// <summary>
        /// Instantiates the default BITS traits object.
        /// </summary>
        private BitsTraits() { }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the BITS job priority.
        /// </summary>
        public BG_JOB_PRIORITY Priority { get; }

        /// <summary>
        /// Gets or sets whether or not the job should be http get only.
        /// </summary>
        public bool IsHttpGetOnly { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Gets proxy settings.
        /// </summary>
        /// <param name="proxyList">Proxy server list. Blank if the BITS_PROXY_USAGE is not BITS_PROXY_USAGE_PRECONFIG.</param>
        /// <param name="proxyBypassList">Proxy bypass list. Blank if the BITS_PROXY_USAGE is not BITS_PROXY_USAGE_PRECONFIG.</param>
        /// <returns>BITS_PROXY_USAGE: BITS_PROXY_USAGE_PRECONFIG</returns>
        public virtual BG_JOB_PROXY_USAGE GetProxySettings(out string proxyList, out string proxyBypassList)
        {
            proxyList = null;
            proxyBypassList = null;
            // use Proxy settings
            return BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_PRECONFIG;
        }

        #endregion // Methods
    }
}
