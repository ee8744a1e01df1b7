/*
 * Holds one script version's ids, names, group, platform, execution context and architecture,
 * script data, catalog flag, type and interaction setting.
 */
using System;

namespace Provider
{
    public partial class ScriptDetail
    {
        public string ScriptUuid { get; set; }
        public string VersionUuid { get; set; }
        public string Name { get; set; }
        public string OgName { get; set; }
        public string OgUuid { get; set; }
        public string Platform { get; set; }
        public string ExecutionContext { get; set; }
        public string ExecutionArchitecture { get; set; }
        public string ScriptData { get; set; }
        /// <summary>
        /// TimeOut may be null, while UserInteraction is a plain bool that defaults to false.
        /// </summary>
        public Nullable<long> TimeOut { get; set; }
        public string AllowedInCatalog { get; set; }
        public string ScriptType { get; set; }
        public bool UserInteraction { get; set; }
    }
}
