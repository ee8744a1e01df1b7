/*
 * Names the subsystems a step status comes from; each value equals the thousands block of its
 * WorkflowStepStatusCode members, for example Script = 12 for 12001.
 */
namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public enum WorkflowStepStatusSource
    {
        Unknown = 0,
        StepExecutor = 1,
        TimeWindow = 2,
        Condition = 3,
        ConflictResolution = 4,
        Scheduler = 5,
        Group = 6,
        Application = 11,
        Script = 12,
        Profile = 13,
        Sensor = 14,
        Compliance = 15
    }
}
