using System;
using System.Text;
using LanvaRen.UEM.Extensions.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Sample type to register the Enterprise content status
    /// Represent the Enterprise content status of device
    /// </summary>
    public sealed class EnterpriseContentSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Type of sample
        /// </summary>
        public override SampleTypes SampleType { get { return SampleTypes.Unknown; } }
        /// <summary>
        /// Represent a state whether device has non compliant contents or not
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsLatestNonCompliant { get; set; }

        /// <summary>
        /// Represent a state whether device has non compliant required contents or not
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsRequiredNonCompliant { get; set; }

        /// <summary>
        /// It appends all necessary param to the string builder
        /// It helps to compute hash and intern create unique checksum for each sample type
        /// </summary>
        /// <param name="stringBuilder">string Builder</param>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The bools append as "True" or "False" after the type, for example
            // "UnknownTrueFalse".
            stringBuilder.Append(this.SampleType).Append(this.IsLatestNonCompliant).Append(this.IsRequiredNonCompliant);
            return stringBuilder.ToString();
        }
    }
}
