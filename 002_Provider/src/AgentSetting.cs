/*
 * Holds one key-value setting as three strings, keyed by a string Id.
 */
namespace Provider
	{
		
		
public  partial class AgentSetting
	{

        public string Id { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

	}

}
