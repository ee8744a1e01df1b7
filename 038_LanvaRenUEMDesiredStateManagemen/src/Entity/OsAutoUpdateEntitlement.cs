using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The entity for automatic OS update
    /// </summary>
    public class OsAutoUpdateEntitlement
    {
        /// <summary>
        /// It derives from preferences which are configured by user, device business rules.
        /// </summary>
        public int? DeploymentDelayDays { get; set; }

        /// <summary>
        /// PostDeploymentEnforcementDelayDays fetch from entitlement
        /// </summary>
        public int? PostDeploymentEnforcementDelayDays { get; set; }

        /// <summary>
        /// VersionType fetch from entitlement
        /// </summary>
        public OsUpdateVersionType? VersionType { get; set; }
    }
}
