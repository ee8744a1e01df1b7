using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class FullStateRequestEntity
    {
        /// <summary>
        /// Entity identifier from Peregrine
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Full state entity schema name to be passed
        /// </summary>
        public string EntitySchemaName { get; set; }

        /// <summary>
        /// PayloadSchemaName indicates the payload received from Peregrine will depend on this schema
        /// The UI can be rendered for this payload schema
        /// </summary>
        public string PayloadSchemaName { get; set; }

        /// <summary>
        /// CustomerUuid passed as header for ATO'd tenants, it is optional 
        /// </summary>
        public Guid CustomerUuid { get; set; }

        /// <summary>
        /// UEM DeviceUuid
        /// </summary>
        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Only OS Update resource with FSS enabled will have payload type properties
        /// for all other resources, this enum is just a proxy to pipeline
        /// <related>ResourceTypeProvider</related>
        /// </summary>
        public SupportedResourceType ResourceType { get; set; }
    }
}
