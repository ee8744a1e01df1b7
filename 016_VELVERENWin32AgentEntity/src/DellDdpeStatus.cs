namespace VELVEREN.Win32.Agent.Entity
{
    public enum DellDdpeStatus
    {
        Unknown = 0,
        Enabled = 1,
        Disabled = 2,
        Invalid = 3
    }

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
        DeviceNotFound = 14
    }

    public enum EvaluateReassignmentStatus
    {
        ReassignmentCompleted = 0,
        ContinueWithReassignment = 1,
        NetworkFailure = 2,
        SharedDeviceSettingsNotFound = 3
    }
}
