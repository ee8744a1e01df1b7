/*
 * Records one conflict for a user and device on a resource, by type, identifier and hierarchy
 * node, with its execution trail.
 */
namespace Provider
	{
		public partial class DSMConflictState

	{

        public long Id { get; set; }

        public string UserUuid { get; set; }

        public string DeviceUuid { get; set; }

        public string ResourceType { get; set; }

        public string ResourceIdentifier { get; set; }

        public string ResourceHierarchyNode { get; set; }

        public string ConflictExecutionTrail { get; set; }

	}

}
