using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// This class acts as a container for the device attributes that the device has sent us
    /// for compliance evaluation
    /// Eg: if the user opens a "compliance" enabled application,
    /// during the process of changing the persona, the mobile device uploads the list of device attributes
    /// that the server has requested. This response includes the list of device attribute values 
    /// for this device, as well as some other information like the timestamp of this sample.
    /// </summary>
    [Serializable]
    public class DeviceComplianceAttributeSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Reports SampleTypes.Unknown, so the type prefix of the hash is the same for every sample
        /// of this class.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// The serial number of the device whose compliance information is being uploaded.
        /// </summary>
        public string DeviceSerialNumber { get; set; }

        /// <summary>
        /// This is the container for the device attributes to be evaluated by the server's compliance engine.
        /// Each ComplianceAttributeSample includes the key and value information, as well as the timestamp.
        /// </summary>
        public List<ComplianceAttributeSample> ComplianceAttributes { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Only the type, the serial number and each key/value pair go into the hash. Attribute
            // timestamps are left out, so a resample with only new times gives the same string.
            stringBuilder.Append(SampleType);
            stringBuilder.Append(DeviceSerialNumber);

            if (ComplianceAttributes != null)
            {
                // List order counts: the same pairs in a different order give a different string.
                foreach (var complianceAttribute in ComplianceAttributes)
                {
                    stringBuilder.Append(complianceAttribute.AttributeKey);
                    stringBuilder.Append(complianceAttribute.AttributeValue);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
