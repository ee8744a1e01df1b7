/*
 * Holds the latest string value stored for one integer attribute id.
 */
namespace Provider
	{
		
		
public  partial class CustomQueryLatestValue
	{

        public int AttributeId { get; set; }

        public string Value { get; set; }

	}

}
