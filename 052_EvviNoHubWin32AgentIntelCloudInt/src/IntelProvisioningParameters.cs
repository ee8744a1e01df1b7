namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    /// <summary>
    /// The device's credentials in the Intel cloud and the cloud's address, from the chip-to-cloud profile.
    /// </summary>
    public class IntelProvisioningParameters
    {
        public string ClientId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string DeviceId { get; set; }

        public string ApiUrl { get; set; }
    }
}
