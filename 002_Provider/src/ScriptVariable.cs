/*
 * Holds one named variable value for a script; the lookup flag is a string, not a bool.
 */
namespace Provider
	{
		
		
public  partial class ScriptVariable
	{

        public string Name { get; set; }

        public string Id { get; set; }

        public string Value { get; set; }

        public string ScriptUuid { get; set; }

        public string IsLooKUpValue { get; set; }

	}

}
