namespace VELVEREN.Win32.Agent.Entity
{
    public enum JobType
    {
        EnrollmentResilience = 0,
        UserReassignment = 1,
        BiosPasswordReset = 2,
        WorkflowTrigger = 3
    }
}
