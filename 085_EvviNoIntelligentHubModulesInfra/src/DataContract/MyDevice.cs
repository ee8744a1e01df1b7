namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// One of the user's devices as the support page lists it. Members bind by name.
    /// </summary>
    public class MyDevice
    {
        public string DeviceUdid { get; set; }

        public string DeviceName { get; set; }

        public string Platform { get; set; }

        /// <summary>
        /// For example "Enrolled", "AppCatalogOnly" or "PendingAgent".
        /// </summary>
        public string EnrollmentStatus { get; set; }

        public string ComplianceStatus { get; set; }

        /// <summary>
        /// Last check-in, in milliseconds since the Unix epoch.
        /// </summary>
        public long LastSeenOn { get; set; }
    }
}
