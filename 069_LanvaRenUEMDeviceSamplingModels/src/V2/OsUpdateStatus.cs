namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.Extensions.Json;

    /// <summary>
    /// OS Update Status
    /// </summary>
    [Serializable]
    public class OsUpdateStatus
    {
        /// <summary>
        /// Gets or sets the product key.
        /// </summary>
        public string ProductKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the download status.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsDownloaded { get; set; }

        /// <summary>
        /// Gets or sets the download percentage status.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<float>))]
        public float DownloadPercentComplete { get; set; }

        /// <summary>
        /// Gets or sets the OS update status.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the product version.
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// Gets or sets the deferrals remaining.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int? DeferralsRemaining { get; set; }

        /// <summary>
        /// Gets or sets the maximum deferrals allowed.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? MaxDeferrals { get; set; }

        /// <summary>
        /// Gets or sets the date of the next scheduled install.
        /// </summary>
        public DateTime? NextScheduledInstall { get; set; }
    }
}
