namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    using System;

    /// <summary>
    /// App Launch Details
    /// </summary>
    public class AppLaunchDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppLaunchDetails"/> class.
        /// </summary>
        /// <param name="appType">appType.</param>
        /// <param name="fallBackUrl">FallBackUrl.</param>
        /// <param name="appUrl">AppUrl.</param>
        public AppLaunchDetails(string appType, string fallBackUrl, string appUrl)
        {
            // -1 means no app type was supplied.
            this.AppType = -1;
            if (!string.IsNullOrEmpty(appType))
            {
                // Throws FormatException or OverflowException for text that is not a 32-bit
                // integer.
                this.AppType = Convert.ToInt32(appType);
            }

            if (!string.IsNullOrEmpty(fallBackUrl))
            {
                // Needs an absolute URI, or the constructor throws UriFormatException. Empty text
                // leaves the property null.
                this.FallBackUrl = new Uri(fallBackUrl);
            }

            if (!string.IsNullOrEmpty(appUrl))
            {
                this.AppUrl = new Uri(appUrl);
            }
        }

        /// <summary>
        /// Gets or sets AppType.
        /// </summary>
        public int AppType { get; set; }

        /// <summary>
        /// Gets or sets FallBackUrl.
        /// </summary>
        public Uri? FallBackUrl { get; set; }

        /// <summary>
        /// Gets or sets AppUrl.
        /// </summary>
        public Uri? AppUrl { get; set; }

        /// <summary>
        /// Gets or sets Param property.
        /// </summary>
        public string? Param { get; set; }
    }
}
