/*
 * Pairs a sample hash string with a string of device attributes.
 */
namespace Provider
	{
		
		
public  partial class CustomQuerySampleHashMapping
	{

        public string SampleHash { get; set; }

        public string DeviceAttributes { get; set; }

	}

}
