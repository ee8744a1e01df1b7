using System.Text;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using System.Text.Json.Serialization;
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Provides information about disk encryption type such as bitlocker or FileVault
    /// and whether it is enabled or not.
    /// </summary>
    [Serializable]
    public class DiskEncryptionSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Status of whether disk is encrypted or not
        /// </summary>
        [JsonConverter(typeof(NumberConverter<short>))]
        public short EncryptionStatus { get; set; }

        /// <summary>
        /// Percentage of disk encrypted (in case of Bitlocker - encryption is partial)
        /// </summary>
        [JsonConverter(typeof(NumberConverter<short>))]
        public short PercentComplete { get; set; }

        /// <summary>
        /// Recovery key of encrypted disk
        /// </summary>
        public string RecoveryKeyValue { get; set; }

        /// <summary>
        /// List of user accounts that have access to encrypted disk
        /// </summary>
        public string EnabledUsers { get; set; }

        /// <summary>
        /// Type of sample
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.DiskEncryptionSamples;

        /// <summary>
        /// Returns the string value concatenating all the property values on which the
        /// Hash needs to be computed
        /// </summary>
        /// <param name="stringBuilder">StringBuilder instance used by the caller for appending property values</param>
        /// <returns>The string that is concatenating all the property values</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Values are appended with no separators, so a change that moves characters between
            // RecoveryKeyValue and EnabledUsers can give the same text.
            stringBuilder.Append(this.SampleType);
            // The short values are appended as plain numbers, for example status 1 and 50 percent
            // become "150", which status 15 and 0 percent would also give.
            stringBuilder.Append(this.EncryptionStatus);
            stringBuilder.Append(this.PercentComplete);
            stringBuilder.Append(this.RecoveryKeyValue);
            stringBuilder.Append(this.EnabledUsers);
            return stringBuilder.ToString();
        }
    }
}
