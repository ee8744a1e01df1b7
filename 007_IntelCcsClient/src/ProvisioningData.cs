namespace Intel.Ccs.Client
{
    /// <summary>
    ///     Provisioning Data class.
    /// </summary>
    public class ProvisioningData
    {
        /// <summary>
        ///     Gets or sets device id.
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        ///     Gets or sets api url.
        /// </summary>
        public string ApiUrl { get; set; }
    }
}
