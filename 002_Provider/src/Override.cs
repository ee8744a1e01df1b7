/*
 * Data row for one override of a resource for a user and device: action and override types,
 * target, source and source info, policy, status, metadata, version and times.
 */
namespace Provider
	{
		
		
public  partial class Override
	{

        public long Id { get; set; }

        public string UserUuid { get; set; }

        public string DeviceUuid { get; set; }

        public string ResourceUuid { get; set; }

        public string ResourceType { get; set; }

        public string ActionType { get; set; }

        public string Target { get; set; }

        public string Source { get; set; }

        public string SourceInfo { get; set; }

        public string Policy { get; set; }

        public string Status { get; set; }

        public string Metadata { get; set; }

        public string OverrideType { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// Both times are nullable, so null marks a time that was never set rather than a default
        /// date.
        /// </summary>
        public System.DateTime? CreatedTime { get; set; }

        public System.DateTime? LastModifiedTime { get; set; }

	}

}
