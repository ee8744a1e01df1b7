/*
 * Named script variable with an id, a value, its ScriptUuid and a lookup flag held as a string.
 */
namespace Core.Model
{
    public  class ScriptVariableModel
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public string Value { get; set; }

        public string ScriptUuid { get; set; }

        public string IsLooKUpValue { get; set; }

    }
}
