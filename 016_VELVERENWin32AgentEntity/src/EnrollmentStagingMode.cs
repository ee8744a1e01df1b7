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
        UnknownUserMultipleUser = 6
    }
}
