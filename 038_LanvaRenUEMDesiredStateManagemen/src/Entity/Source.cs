/*
 * Describes where a resource came from: a type string, source details and an optional resource
 * UUID, mapped by DataContract. Origin is internal and carries no DataMember, so contract-based
 * serialization leaves it out.
 */
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class Source
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "source_info")]
        public SourceInfo SourceInfo { get; set; }

        [DataMember(Name = "resource_uuid")]
        public Guid? ResourceUuid { get; set; }
        internal SourceOrigin Origin { get; set; }
    }
}
