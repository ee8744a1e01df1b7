/*
 * Entitlement subtype for domain join configuration. Machine name format, organization unit, local
 * user name, admin rights, join type and domain name are all strings, alongside an assignment type
 * and an entitlement status.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DomainJoinConfigEntitlement : Entitlement
    {
        public DateTime? ModifiedOn { get; set; }

        public string MachineNameFormat { get; set; }
        public string OrganizationUnit { get; set; }

        public string LocalUserName { get; set; }


        /// <summary>
        /// Kept as a string rather than a bool.
        /// </summary>
        public string EnableAdminRights { get; set; }


        public string DomainJoinType { get; set; }


        public string DomainName { get; set; }

        public DomainJoinConfigAssignmentType AssignmentType { get; set; }

        public EntitlementStatus EntitlementStatus { get; set; }
    }
}
