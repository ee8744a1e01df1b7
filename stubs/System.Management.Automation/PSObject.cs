using System.Linq;

namespace System.Management.Automation
{
    /// <summary>An object returned by a PowerShell pipeline; its properties are those of the wrapped object.</summary>
    public class PSObject
    {
        public PSObject(object baseObject)
        {
            BaseObject = baseObject;
            Properties = new PSMemberInfoCollection(baseObject);
        }

        public object BaseObject { get; }

        public PSMemberInfoCollection Properties { get; }

        /// <summary>The wrapped object's members; its properties are the members the callers read.</summary>
        public PSMemberInfoCollection Members => Properties;
    }

    public class PSMemberInfoCollection
    {
        private readonly object baseObject;

        internal PSMemberInfoCollection(object baseObject)
        {
            this.baseObject = baseObject;
        }

        /// <summary>The named public property (or dictionary entry) of the wrapped object, or null when it has none.</summary>
        public PSPropertyInfo this[string name]
        {
            get
            {
                if (baseObject is System.Collections.Generic.IDictionary<string, object> values)
                {
                    var key = values.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                    return key == null ? null : new PSPropertyInfo(key, values[key]);
                }

                var property = baseObject?.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                return property == null ? null : new PSPropertyInfo(property.Name, property.GetValue(baseObject));
            }
        }
    }

    public class PSPropertyInfo
    {
        public PSPropertyInfo(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
