#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Different ways in which a resource can be deployed on the device
    /// </summary>
    public enum DeploymentMode
    {
        AUTO = 0,
        ON_DEMAND = 1,
        COMPLIANCE = 2,
        CUSTOM = 3,
        INTERACTIVE = 4,
        OPTIONAL = 5,
        ONBOARDING = 6,
    }
}
