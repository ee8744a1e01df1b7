using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Provides an abstraction for WMI query results, allowing mocking for unit tests.
    /// </summary>
    public class WmiQueryResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WmiQueryResult"/> class.
        /// </summary>
        public WmiQueryResult()
        {
            Properties = new Dictionary<string, object>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WmiQueryResult"/> class with properties.
        /// </summary>
        /// <param name="properties">The properties of the WMI object.</param>
        public WmiQueryResult(Dictionary<string, object> properties)
        {
            Properties = properties ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the properties of the WMI object.
        /// </summary>
        public Dictionary<string, object> Properties { get; }

        /// <summary>
        /// Gets a property value by name.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>The value of the property, or null if not found.</returns>
        public object GetProperty(string propertyName)
        {
            return Properties.TryGetValue(propertyName, out var value) ? value : null;
        }

        /// <summary>
        /// Gets a property value as a string by name.
        /// </summary>
        /// <param name="propertyName">The name of the property to retrieve.</param>
        /// <returns>The string value of the property, or null if not found.</returns>
        public string GetStringProperty(string propertyName)
        {
            return GetProperty(propertyName)?.ToString();
        }

        /// <summary>
        /// Sets a property value by name.
        /// </summary>
        /// <param name="propertyName">The name of the property to set.</param>
        /// <param name="value">The value to set.</param>
        public void SetProperty(string propertyName, object value)
        {
            Properties[propertyName] = value;
        }
    }
}
