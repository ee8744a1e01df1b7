namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    /// <summary>
    /// Why a Step-Up enrollment attempt failed.
    /// </summary>
    public enum StepUpEnrollmentFailureReason
    {
        None = 0,
        InvalidPayload = 1,
        MissingOtaToken = 2,
        NoActiveUserSession = 3,
        AlreadyEnrolledWithLordadex = 4,
        ThirdPartyMdmEnrolled = 5,
        OperationCancelled = 6,
        NativeEnrollmentFailed = 7,
        EnrollmentCertificateNotFound = 8,
        OtaTokenFetchFailed = 9,
        UnhandledException = 10,
    }
}
