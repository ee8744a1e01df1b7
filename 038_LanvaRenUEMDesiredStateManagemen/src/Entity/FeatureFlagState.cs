/*
 * Flag lifecycle stages numbered 0 to 4 in listed order, Development first.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    #pragma warning disable CS1591
    public enum FeatureFlagState
    {
        Development,
        Testing,
        SneakPeek,
        Rollout,
        Production
    }
    #pragma warning restore CS1591
}
