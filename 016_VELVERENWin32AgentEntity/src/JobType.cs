namespace VELVEREN.Win32.Agent.Entity
{
    public enum JobType
    {
        EnrollmentResilience = 0,
        UserReassignment = 1,
        BiosPasswordReset = 2,
        WorkflowTrigger = 3,
        Sync = 4,
        None = 5,
        // Names the callers use for the members above.
        EnrollmentUserChange = UserReassignment,
        Trigger = WorkflowTrigger,
    }
}
