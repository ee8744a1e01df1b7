using System;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The identifier of the organization: i.e. customer and organization group.
    /// </summary>
    public struct OrganizationGroupIdentifiers
    {
        /// <summary>
        /// The constructor of identifier of organization.
        /// </summary>
        /// <param name="customerUuid">The uuid of customer</param>
        /// <param name="organizationGroupUuid">The uuid of organization group</param>
        public OrganizationGroupIdentifiers(Guid customerUuid, Guid organizationGroupUuid)
        {
            CustomerUuid = customerUuid;
            OrganizationGroupUuid = organizationGroupUuid;
        }

        /// <summary>
        /// Getter and setter of customer uuid.
        /// </summary>
        public Guid CustomerUuid { get; set; }

        /// <summary>
        /// Getter and setter of organization group uuid.
        /// </summary>
        public Guid OrganizationGroupUuid { get; set; }
    }
}
