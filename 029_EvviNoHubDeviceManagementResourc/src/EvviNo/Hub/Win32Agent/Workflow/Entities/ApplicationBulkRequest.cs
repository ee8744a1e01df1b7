/*
 * Request body listing application UUIDs, an access token and a flag to skip rule evaluation,
 * under snake_case JSON keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class ApplicationBulkRequest
    {
        [JsonProperty("application_uuids")]
        public IEnumerable<Guid> ApplicationUuids { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("skip_rule_evaluation")]
        public bool SkipRuleEvaluation { get; set; }
    }
}
