/*
 * Const provider names for time-window checks; the values are inlined into callers at compile
 * time.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public static class ChoiceValueProviderConstants
    {
        public const string InTimeWindow = "Device.IsInTimeWindow";
        public const string OutTimeWindow = "Device.IsNotInTimeWindow";
    }
}
