using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [DataContract]
    public class FullStateFaultResponseEntity
    {
        /// <summary>
        /// Peregrine Entity schema for resource
        /// </summary>
        public string EntitySchemaName { get; set; }
        /// <summary>
        /// Peregrine Entity schema for resource payload
        /// </summary>
        public string PayloadSchemaName { get; set; }
        /// <summary>
        /// Deive unique id
        /// </summary>
        public Guid DeviceUuid{ get; set; }
        /// <summary>
        /// Supported resource type
        /// </summary>
        public SupportedResourceType ResourceType { get; set; }
        /// <summary>
        /// Fault type for failure
        /// </summary>
        public FullStateEntityFaultCode FaultCode { get; set; }
        /// <summary>
        /// Description of the error
        /// </summary>
        public string FaultMessage { get; set; }
    }
}
