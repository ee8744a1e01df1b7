using System;

namespace LanvaRen.UEM.DeviceSampling.Models.Utilities
{
    /// <summary>
    /// Any property or class annotated with SensitiveAttribute will not be logged. The source generator will not format the property tagged with this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Parameter)]
    public class SensitiveAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SensitiveAttribute"/> class.
        /// </summary>
        public SensitiveAttribute()
        {
        }
    }
}
