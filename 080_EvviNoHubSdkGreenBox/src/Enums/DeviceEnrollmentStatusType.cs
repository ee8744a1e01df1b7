namespace EvviNo.Hub.Sdk.GreenBox.Enums
{
    /// <summary>
    /// Enumeration used to represent User Device enrollment status types
    /// </summary>
    public enum DeviceEnrollmentStatusType
    {
        /// <summary>
        /// The device status type is not known
        /// </summary>
        UNKNOWN,

        /// <summary>
        /// The device discovered
        /// </summary>
        DISCOVERED,

        /// <summary>
        /// The device registered
        /// </summary>
        REGISTERED,

        /// <summary>
        /// Enrollment is in progress or when enrollment completed successfully has been filtered to a token PENDING
        /// </summary>
        ENROLLINPROGRESS,

        /// <summary>
        /// The device has successfully enrolled
        /// </summary>
        ENROLLED,

        /// <summary>
        /// The device has a pending removal of an enterprise workspace
        /// </summary>
        ENTWIPEPEND,

        /// <summary>
        /// The device has a pending removal of it's Device Profiles, login certificates, and any app that was assigned by the enterprise workspace
        /// </summary>
        DEVICEWIPEPEND,

        /// <summary>
        /// The device is retired and no longer enrolled
        /// </summary>
        RETIRED,

        /// <summary>
        /// The device has been unenrolled
        /// </summary>
        UNENROLLED,

        /// <summary>
        /// The device has appcatalogonly
        /// </summary>
        APPCATALOGONLY,

        /// <summary>
        /// The device is blacklisted or when enrollment failed has been filtered to a token EXPIRED
        /// </summary>
        BLACKLISTED,

        /// <summary>
        /// vidmstatus - PENDING_AGENT
        /// </summary>
        PENDINGAGENT,

        /// <summary>
        /// Enrollment failed. We parse the v2 userdevices API status display name to detect the state and mark it as UNENROLLEDBYFEEDBACK
        /// </summary>
        UNENROLLEDBYFEEDBACK
    }
}
