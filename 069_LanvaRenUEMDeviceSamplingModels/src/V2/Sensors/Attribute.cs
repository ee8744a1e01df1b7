using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Sensors
{
    /// <summary>
    /// Attribute model class to provide the rest of the details the custom sensors, custom attributes
    /// </summary>
    [Serializable]
    public sealed class Attribute
    {
        /// <summary>
        /// Gets or sets UUID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets UUID hex representation
        /// </summary>
        public string Uuid { get; set; }

        /// <summary>
        /// Gets or sets attribute name
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Gets or sets Value for attribute. Define values, like 1,2,3 for string and array.
        /// </summary>
        public string Value { get; set; }
        
        /// <summary>
        /// Gets or sets Operation. 1 - Add , 2 - Update , 3 - Delete
        /// </summary>
        public string  Operation { get; set; }

        /// <summary>
        /// Gets or sets Date and time of attribute creation
        /// </summary>
        public DateTime ExecutedAt { get; set; }

        /// <summary>
        /// Gets or sets dataType for Attribute
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// Gets or sets AllowInSmartGroup 1-TRUE, 0-FALSE for group assignments
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool AllowInSmartGroup { get; set; }

        /// <summary>
        /// Gets or sets AllowInLookUp 1-TRUE, 0-FALSE
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool AllowInLookUp { get; set; }

        /// <summary>
        /// Gets or sets Category 
        /// </summary>
        public string Category { get; set; }
    }
}
