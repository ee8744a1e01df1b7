/*
 * Enrollment states with explicit numbers 0 to 17, Unknown being 0. Explicit numbers keep stored
 * values fixed if members are reordered.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum EnrollmentStatus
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
        /// <summary>
        /// A separate code from Unenrolled (8); the two are not grouped.
        /// </summary>
        UnenrolledByFeedbackService = 13,
        DeviceNotFound = 14,
        WipeInitiated = 15,
        UserEnrolled = 16,
        RelinquishOwnershipPending = 17,
    }
}
