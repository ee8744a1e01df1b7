/*
 * Records the resolution hierarchy for one resource, device and user, keyed by a numeric conflict
 * resolution id.
 */
namespace Provider
	{
		
		public partial class ResourceResolution
	{

        public long ConflictResolutionId { get; set; }

        public string ResourceType { get; set; }

        public string ResourceIdentification { get; set; }

        public string DeviceUuid { get; set; }

        public string UserUuid { get; set; }

        public string ResoultionHierarchy { get; set; }

	}

}
