/*
 * Holds one named string value keyed by a string Id.
 */
namespace Provider
	{
		
		
public  partial class LookUpValue
	{

        public string Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

	}

}
