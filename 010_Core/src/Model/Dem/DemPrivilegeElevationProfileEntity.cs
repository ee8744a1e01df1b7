/*
 * DEM privilege elevation profile built on BaseProfileEntity, holding the elevation scope, user
 * message settings and per-application policies.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using System.Collections.Generic;

namespace Core.Model.Dem
{
    /// <summary>
    /// Profile entity model for DEM profile
    /// </summary>
    public class DemPrivilegeElevationProfileEntity : BaseProfileEntity
    {
        public string ProfileId { get; set; }

        public string ProfileUuid { get; set; }

        public DemPrivilegeElevationType ProfileElevationType { get; set; }

        public bool ShowMessageToUser { get; set; }

        public string MessageTitle { get; set; }

        public string MessageDescription { get; set; }

        /// <summary>
        /// Starts as an empty list, so adding policies needs no null check unless it is set to
        /// null.
        /// </summary>
        public List<DemPrivilegeElevationPolicyItem> AppPolicies { get; set; } = new List<DemPrivilegeElevationPolicyItem>();
    }
}
