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
    }

    public class PSMemberInfoCollection
    {
        private readonly object baseObject;

        internal PSMemberInfoCollection(object baseObject)
        {
            this.baseObject = baseObject;
        }

        /// <summary>The named public property of the wrapped object, or null when it has none.</summary>
        public PSPropertyInfo this[string name]
        {
            get
            {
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
