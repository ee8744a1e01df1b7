/*
 * Holds one custom query definition: identity, type, attribute group, value type and length limit,
 * command with its execution context and architecture, timeout, triggers, name, and linked group
 * and script ids.
 */
namespace Provider
	{
		
		
public  partial class CustomQueryDetail
	{

        public int Id { get; set; }

        public string Uuid { get; set; }

        public string QueryType { get; set; }

        public string AttributeGroup { get; set; }

        public string ValueDataType { get; set; }

        /// <summary>
        /// In the nullable bools and ints here, null means "not set", which is separate from false
        /// or zero.
        /// </summary>
        public bool? IncludeInSmartGroups { get; set; }

        public bool? UseAsLookupValue { get; set; }

        public int? MaxLength { get; set; }

        public string CommandDefinition { get; set; }

        public string ExecutionContext { get; set; }

        public int? Timeout { get; set; }

        public int? SampleTrigger { get; set; }

        public string TriggerEvent { get; set; }

        public string TriggerSchedule { get; set; }

        public string Name { get; set; }

        public string OrganizationGroupUuid { get; set; }

        public string ExecutionArchitecture { get; set; }

        public string ScriptUuid { get; set; }

	}

}
