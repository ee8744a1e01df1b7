using LanvaRen.UEM.DesiredStateManagement.Utilities;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Bulk flag evaluation request
    /// </summary>
    public class FeatureFlagBulkQueryRequestModel
    {
        [JsonPropertyName("organization_group_uuid")]
        public Guid OrganizationGroupUuid { get; set; }

        /// <summary>
        /// List for FeatureFlags name for which states have to be retrieved
        /// </summary>
        [JsonPropertyName("names")]
        public List<FeatureFlag> Names { get; set; }
    }
}
