using System;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Provides information about disk encryption type such as bitlocker or FileVault
    /// and whether it is enabled or not.
    /// </summary>
    [Serializable]
    public class DiskEncryptionV2Sample : DiskEncryptionSample
    {
        /// <summary>
        /// Status of Dell DDPE encryption on the device
        /// </summary>
        public DellDdpeStatus DellDdpeStatus { get; set; }

        /// <summary>
        /// Returns the string value concatenating all the property values on which the
        /// Hash needs to be computed
        /// </summary>
        /// <param name="stringBuilder">StringBuilder instance used by the caller for appending property values</param>
        /// <returns>The string that is concatenating all the property values</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // DellDdpeStatus sits right after the sample type, so this text never matches the base
            // class text for the same values.
            stringBuilder.Append(this.SampleType);
            stringBuilder.Append(this.DellDdpeStatus);
            stringBuilder.Append(this.EncryptionStatus);
            stringBuilder.Append(this.PercentComplete);
            stringBuilder.Append(this.RecoveryKeyValue);
            stringBuilder.Append(this.EnabledUsers);
            return stringBuilder.ToString();
        }
    }
}
