namespace Intel.Ccs.Client
{
    using System.Net;

    /// <summary>
    ///     Options class.
    /// </summary>
    public class ClientOptions : LogOptions
    {
        /// <summary>
        ///     Gets or sets Proxy.
        /// </summary>
        public IWebProxy? Proxy { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the client will use the system proxy when connecting to an uri.
        /// </summary>
        public bool UseProxy { get; set; } = true;
    }
}
