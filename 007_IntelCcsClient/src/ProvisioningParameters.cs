namespace Intel.Ccs.Client
{
    using System;

    /// <summary>
    ///     Provisioning parameters class.
    /// </summary>
    public class ProvisioningParameters
    {
        private const string InitialTargetApiUrl = "https://api.example";

        /// <summary>
        ///     Gets or sets device id.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        ///     Gets or sets client id.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        ///     Gets or sets user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        ///     Gets or sets password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        ///     Gets or sets api uri.
        /// </summary>
        public string ApiUrl { get; set; } = InitialTargetApiUrl;

        /// <summary>
        ///     Gets api absolute uri.
        /// </summary>
        internal Uri AbsoluteApiUri => !string.IsNullOrWhiteSpace(ApiUrl)
                                           ? new Uri(ApiUrl, UriKind.Absolute)
                                           : new Uri(InitialTargetApiUrl, UriKind.Absolute);
    }
}
