/*
 * Holds one custom query definition for one user SID: its command, value type, category, trigger,
 * subscribed events, execution context and architecture, and the last value reported. CompositeKey
 * joins Uuid and UserSid, so the same query stored for two users gets two distinct keys. MaxLength
 * and Timeout start from the private constants unless a caller or deserializer assigns them.
 */
using System.Collections.Generic;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace Core.Model
{
    public partial class CustomQueryDetailModel
    {
        /// <summary>
        /// Starting value for Timeout when none is assigned.
        /// </summary>
        private const int DefaultTimeout = 300;

        /// <summary>
        /// Starting value for MaxLength when none is assigned.
        /// </summary>
        private const int DefaultMaxLength = 255;

        /// <summary>
        /// Checks UserSid, then Uuid, with Enforce.NotNullOrWhitespace, then joins them as
        /// Uuid_UserSid; for Uuid "q1" and UserSid "S-1-5-18" it yields "q1_S-1-5-18". It is
        /// computed on every read, so it follows later changes to either property.
        /// </summary>
        public string CompositeKey { 
            get 
            {
                Enforce.NotNullOrWhitespace(UserSid, nameof(UserSid));
                Enforce.NotNullOrWhitespace(Uuid, nameof(Uuid));
                return Uuid + "_" + UserSid;
            }
        }

        public string Uuid { get; set; }

        public string UserSid { get; set; }

        public string QueryType { get; set; }

        public string Category { get; set; }

        public string AttributeGroup { get; set; }

        public string ValueDataType { get; set; }

        public bool? IncludeInSmartGroups { get; set; }  

        public bool? UseAsLookupValue { get; set; }  

        public int MaxLength { get; set; } = DefaultMaxLength;

        public string CommandDefinition { get; set; }  

        public int Timeout { get; set; } = DefaultTimeout;

        public VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext ExecutionContext { get; set; }  

        public VELVEREN.Win32.Agent.Entity.DeviceSensors.CustomQuerySampleTriggerType SampleTrigger { get; set; }

        public List<VELVEREN.Win32.Agent.Entity.DeviceSensors.CustomQueryEvent> SubscribedEvents { get; set; }  

        public string LastReportedValue { get; set; } 

        public string OrganizationGroupUuid { get; set; }  

        public string Name { get; set; } 

        public VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionArchitecture ExecutionArchitecture { get; set; }

        public string SensorUuid { get; set; }      
    }
}
