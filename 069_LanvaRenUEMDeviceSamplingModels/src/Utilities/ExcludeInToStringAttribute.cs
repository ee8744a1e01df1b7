using System;

namespace LanvaRen.UEM.DeviceSampling.Models.Utilities
{
    /// <summary>
    /// The PropertyName to be excluded specified in the ExcludeInToStringAttribute will not be logged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcludeInToStringAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExcludeInToStringAttribute"/> class.
        /// </summary>
        public ExcludeInToStringAttribute()
        {
        }
    }
}
