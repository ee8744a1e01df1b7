using System;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Email sample to represent Exchange Account details
    /// </summary>
    [Serializable]
    public class EasSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Type of sample
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.EasSamples;

        /// <summary>
        /// Email address associated with a user
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Domain that the user belongs to
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// EAS endpoint for email transfer
        /// </summary>
        public string EmailHost { get; set; }

        /// <summary>
        /// Username
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Identifier associated with email account as saved on device
        /// </summary>
        public string EmailIdentifier { get; set; }

        /// <summary>
        /// Returns the string value concatenating all the property values on which the
        /// Hash needs to be computed
        /// </summary>
        /// <param name="stringBuilder">StringBuilder instance used by the caller for appending property values</param>
        /// <returns>The string that is concatenating all the property values</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The five strings are appended without separators; null ones add nothing, so a moved
            // value may not change the hash.
            stringBuilder.Append(this.SampleType);
            stringBuilder.Append(this.EmailAddress);
            stringBuilder.Append(this.Domain);
            stringBuilder.Append(this.EmailHost);
            stringBuilder.Append(this.UserName);
            stringBuilder.Append(this.EmailIdentifier);
            return stringBuilder.ToString();
        }
    }
}
