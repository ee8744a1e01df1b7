/*
 * Filter values for querying v2 overrides within a hash context: device, resource and resource
 * organization group ids are optional, while OverrideType always holds a value.
 */
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    using LanvaRen.UEM.DesiredStateManagement.Commons;

    public class OverrideV2HashQueryFilterAttributeModel
    {
        public HashContext HashContext { get; set; }

        public Guid? DeviceUuid { get; set; }

        public Guid? ResourceUuid { get; set; }

        public Guid? ResourceOrganizationGroupUuid { get; set; }

        public OverrideType OverrideType { get; set; }

        public string ActionType { get; set; }
    }
}
