/*
 * Records the current state of one resource for a device and user, with source information and a
 * property bag as strings, keyed by StateId.
 */
namespace Provider
	{
		
		
public  partial class ResourceExecutionState
	{

        public long StateId { get; set; }

        public string ResourceType { get; set; }

        public string ResourceIdentification { get; set; }

        public string DeviceUuid { get; set; }

        public string UserUuid { get; set; }

        public string CurrentState { get; set; }

        public string SourceInformation { get; set; }

        public string PropertyBag { get; set; }

	}

}
