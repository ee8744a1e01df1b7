/*
 * Holds three enums with explicit numbers: DellDdpeStatus, an enrollment status, and the result of
 * evaluating a reassignment.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum DellDdpeStatus
    {
        Unknown = 0,
        Enabled = 1,
        Disabled = 2,
        Invalid = 3,
        Na = 4,
    }

    /// <summary>
    /// Aliases share their target's number, so ENROLLED and Enrolled both parse to 4, and a switch
    /// can't list both as cases.
    /// </summary>
    public enum AwEnrollmentStatus
    {
        Unknown = 0,
        Discovered = 1,
        Registered = 2,
        EnrollmentInProgress = 3,
        Enrolled = 4,
        EnterpriseWipePending = 5,
        DeviceWipePending = 6,
        Retired = 7,
        Unenrolled = 8,
        StandaloneCatalog = 9,
        Blacklisted = 10,
        PendingAgent = 11,
        PendingEnrollment = 12,
        UnenrolledByFeedbackService = 13,
        DeviceNotFound = 14,
        EnrollmentCompleted = 15,
        InstallSuccess = 16,
        EnrollmentTimedOutAtLanguagePage = 17,
        RegistrationRESTEndpointStatusPending = 18,
        UnEnrolling = 19,
        /// <summary>
        /// UnEnrolling 19, Unenrollment 20 and Unenrolled 8 are three separate values.
        /// </summary>
        Unenrollment = 20,
        // Names the callers use for the members above.
        ENROLLED = Enrolled,
        UNKNOWN = Unknown,
        UnEnrolled = Unenrolled,
    }

    /// <summary>
    /// ReassignmentCompleted is 0, so an unset value reads as completed; CanExecute equals
    /// ContinueWithReassignment, which is 1.
    /// </summary>
    public enum EvaluateReassignmentStatus
    {
        ReassignmentCompleted = 0,
        ContinueWithReassignment = 1,
        NetworkFailure = 2,
        SharedDeviceSettingsNotFound = 3,
        APINotAvailable = 4,
        ReassignmentFailed = 5,
        ReassignmentInProgress = 6,
        ReassignmentStopped = 7,
        // Names the callers use for the members above.
        CanExecute = ContinueWithReassignment,
        NoSharedDeviceSettingsFound = SharedDeviceSettingsNotFound,
    }
}
