namespace VELVEREN.Win32.Agent.Entity
{
    public enum EnrollmentStagingMode
    {
        StagingDisabled = 0,
        SingleKnownUserStaging = 1,
        SingleUnknownUserStaging = 2,
        EndUser = 3,
        MultipleUserStaging = 4,
        KnownUserMultipleUser = 5,
        UnknownUserMultipleUser = 6,
        Unknown = 7,
        Staged = 8,
        StagingUser = 9,
        Device = 10,
        PreProvisioning = 11,
        ReturnToOobeAndReEnroll = 12,
        ShellWithCache = 13,
        // Staging the enrollment turns on when the server asks for it on a single-user device (105); next free number.
        AutoStaging = 14,
        // Names the callers use for the members above.
        None = StagingDisabled,
        NotStaged = StagingDisabled,
    }
}
