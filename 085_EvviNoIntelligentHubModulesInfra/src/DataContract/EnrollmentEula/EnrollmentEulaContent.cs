namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula
{
    /// <summary>
    /// One enrollment EULA of a device: its text and where the user stands with it. Members bind
    /// by name; DeviceFriendlyName is filled in by the app, not by the service.
    /// </summary>
    public class EnrollmentEulaContent
    {
        public string EulaUUID { get; set; }

        public string EulaContentId { get; set; }

        public int RevisionNumber { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The EULA text as HTML.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// "PENDING" or "ACCEPTED".
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// The acceptance time as the service wrote it; null or empty while pending.
        /// </summary>
        public string AcceptedAt { get; set; }

        public string DeviceFriendlyName { get; set; }
    }
}
