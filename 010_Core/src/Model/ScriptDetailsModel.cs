/*
 * Script definition keyed in LiteDB by ScriptUuid. It holds the version, name, OgName and OgUuid,
 * platform, execution context and architecture, the script body in ScriptData, and a nullable
 * timeout. It also holds the catalog flag as a string, the script type and whether user
 * interaction is allowed.
 */
using LiteDB;

namespace Core.Model
{
    public  class ScriptDetailsModel
    {
        [BsonId]
        public string ScriptUuid { get; set; }

        public string VersionUuid { get; set; }

        public string Name { get; set; }

        public string OgName { get; set; }

        public string OgUuid { get; set; }

        public string Platform { get; set; }

        public string ExecutionContext { get; set; }

        public string ExecutionArchitecture { get; set; }

        public string ScriptData { get; set; }

        public long? TimeOut { get; set; }

        public string AllowedInCatalog { get; set; }

        public string ScriptType { get; set; }

        public bool UserInteraction { get; set; }
    }
}
