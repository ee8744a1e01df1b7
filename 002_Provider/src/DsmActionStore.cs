/*
 * Data row for one stored action: user, device and resource ids, action and resource types,
 * status, target, version, sources, policy, metadata and times, plus a numeric ActionId beside
 * ActionUuid.
 */
namespace Provider
	{
		
		public partial class DsmActionStore
		{

        public string ActionUuid { get; set; }

        public string UserUuid { get; set; }

        public string DeviceUuid { get; set; }

        public string ResourceUuid { get; set; }

        public string ActionType { get; set; }

        /// <summary>
        /// CreatedOn and LastModifiedOn are non-nullable, so a row that never sets them carries
        /// DateTime.MinValue.
        /// </summary>
        public System.DateTime CreatedOn { get; set; }

        public System.DateTime LastModifiedOn { get; set; }

        public string Status { get; set; }

        public string Target { get; set; }

        public long ActionId { get; set; }

        public string ResourceType { get; set; }

        public string Version { get; set; }

        public string Sources { get; set; }

        public string Policy { get; set; }

        public string Metadata { get; set; }

        public string Source { get; set; }

	}

}
