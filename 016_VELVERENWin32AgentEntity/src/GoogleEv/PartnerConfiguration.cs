/*
 * Partner configuration holding a Uuid, an Og_Uuid, the partner type, tenant id, client id and
 * authority string.
 */
using System;

namespace VELVEREN.Win32.Agent.Entity.GoogleEv
{
    public class PartnerConfiguration
    {
        public Guid Uuid { get; set; }

        public Guid Og_Uuid { get; set; }

        public PartnerType Partner_Type { get; set; }

        public string Partner_Tenant_Id { get; set; }

        public string Client_Id { get; set; }

        public string Authority { get; set; }
    }
}
