namespace EvviNo.Hub.Common.Enums
{
    /// <summary>
    /// Enum class for the Event types
    /// </summary>
    public enum DeviceEventTypes
    {
        /// <summary>
        /// Unknown event received.
        /// </summary>
        UnknownEventType = 0,

        /// <summary>
        /// The SFD application downloaded event type
        /// </summary>
        ApplicationDownload = 172,

        /// <summary>
        /// The Remote management event type
        /// </summary>
        RemoteManagement = 867,

        /// <summary>
        /// The device reassignment fail event type
        /// </summary>
        DeviceReassignmentFailure = 1773,

        /// <summary>
        /// The device reassignment success event type
        /// </summary>
        DeviceReassignmentSuccess = 1774,

        /// <summary>
        /// Error event which indicates the failure to execute chip to cloud module using Intel Bits.
        /// </summary>
        IntelChipToCloudModuleExecutionFailed = 1790,

        /// <summary>
        /// The SFD application status event type
        /// </summary>
        ApplicationStatus = 1824,

        /// <summary>
        /// The Targeted System Update status event type
        /// </summary>
        TargetedSystemUpdateStatus = 1825,

        /// <summary>
        /// The demprivilege elevation.
        /// </summary>
        DemPrivilegeElevation = 1900,

        /// <summary>
        /// The DEM installation status.
        /// </summary>
        DEMInstallationStatus = 1901,

        /// <summary>
        /// The Step Up Enrollment Status type
        /// </summary>
        StepUpEnrollmentStatus = 1902,
        DeviceActivityStatus = 1903,
        PrivilegeManagement = 1904,
        IntelEnrollment = 1905,
        POST_CHECKIN_ACTION_FAILED = 1906,
        Workspace1UemDeviceReassignmentAttempt = 1907,
        // Names the callers use for the members above.
        NoEvent = UnknownEventType,
        ApplicationState = ApplicationStatus,
        UpdateServiceState = TargetedSystemUpdateStatus,
        Workspace1UemDeviceReassignmentError = DeviceReassignmentFailure,
        Workspace1UemDeviceReassignmentInformational = DeviceReassignmentSuccess,
    }
}
