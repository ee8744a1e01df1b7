/*
 * Describes a child resource by UUID, type and string properties for DataContract serialization.
 * Properties starts as an empty dictionary, so a new instance never has it null unless null is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class SubResource
    {
        [DataMember(Name = "resource_uuid")]
        public Guid ResourceUuid { get; set; }

        [DataMember(Name = "type")]
        public ResourceType ResourceType { get; set; }

        [DataMember(Name = "properties")]
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
