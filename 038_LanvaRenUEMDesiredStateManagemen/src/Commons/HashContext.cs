/*
 * Groups customer, resource type, device type and identifier metadata; the SortedDictionary
 * enumerates keys in sorted order regardless of insertion order.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Commons
{
    public class HashContext
    {
        public Guid CustomerUuid { get; set; }

        public string ResourceType { get; set; }

        public string DeviceType { get; set; }

        public SortedDictionary<string, string> ResourceIdentifierMetadata { get; set; }
    }
}
