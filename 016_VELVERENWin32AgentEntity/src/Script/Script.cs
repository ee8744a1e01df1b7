/*
 * Script definition as JSON: version and organization group guids, name and description, platform
 * and architecture, script type and execution context, the script body, an optional timeout,
 * catalog display settings, variables and flags for catalog use and user interaction.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class Script
    {
        /// <summary>
        /// The JSON key version fills this Guid, so a value that does not parse as a Guid makes
        /// Newtonsoft throw during deserialization.
        /// </summary>
        [JsonProperty("version")]
        public Guid VersionUuid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("organization_group_name")]
        public string OgName { get; set; }

        [JsonProperty("organization_group_uuid")]
        public Guid OgUuid { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("script_type")]
        public string ScriptType { get; set; }

        [JsonProperty("execution_context")]
        public string ExecutionContext { get; set; }

        [JsonProperty("platform_architecture")]
        public string ExecutionArchitecture { get; set; }

        [JsonProperty("script_data")]
        public string ScriptData { get; set; }

        /// <summary>
        /// Nullable, so a missing or null timeout stays distinct from a timeout of zero.
        /// </summary>
        [JsonProperty("timeout")]
        public int? TimeOut { get; set; }

        [JsonProperty("catalog_display")]
        public CatalogDisplay CatalogDisplay { get; set; }

        [JsonProperty("script_variables")]
        public List<ScriptVariables> ScriptVariables { get; set; }

        [JsonProperty("allowed_in_catalog")]
        public bool AllowedInCatalog { get; set; }

        [JsonProperty("user_interaction")]
        public bool UserInteraction { get; set; }
    }
}
