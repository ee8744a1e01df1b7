namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enrollment Status
    /// </summary>
    public enum DeviceEnrollmentStatusType
    {
        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_UNKNOWN
        /// </summary>
        UNKNOWN = 0,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_DISCOVERED
        /// </summary>
        DISCOVERED = 1,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_REGISTERED
        /// </summary>
        REGISTERED = 2,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_ENROLLINPROGRESS
        /// </summary>
        ENROLLINPROGRESS = 3,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_ENROLLED
        /// </summary>
        ENROLLED = 4,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_ENTWIPEPEND
        /// </summary>
        ENTWIPEPEND = 5,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_DEVICEWIPEPEND
        /// </summary>
        DEVICEWIPEPEND = 6,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_RETIRED
        /// </summary>
        RETIRED = 7,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_UNENROLLED
        /// </summary>
        UNENROLLED = 8,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_APPCATALOGONLY
        /// </summary>
        APPCATALOGONLY = 9,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_BLACKLISTED
        /// </summary>
        BLACKLISTED = 10,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_PENDINGAGENT
        /// </summary>
        PENDINGAGENT = 11,

        /// <summary>
        /// DEVICE_ENROLLMENT_STATUS_UNENROLLEDBYFEEDBACK
        /// </summary>
        UNENROLLEDBYFEEDBACK = 12,
    }
}
