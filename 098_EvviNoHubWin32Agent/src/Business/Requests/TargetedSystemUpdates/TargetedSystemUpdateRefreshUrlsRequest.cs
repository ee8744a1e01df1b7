/*
 * Names a targeted system update by GUID together with its content manifests; the list starts
 * empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Business.Requests.TargetedSystemUpdates
{
    public class TargetedSystemUpdateRefreshUrlsRequest
    {
        public IList<string> ContentManifests { get; set; } = new List<string>();
        
        public Guid TargetedSystemUpdateUuid { get; set; }
    }
}
