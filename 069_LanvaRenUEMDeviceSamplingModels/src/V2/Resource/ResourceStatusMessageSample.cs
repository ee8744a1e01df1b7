using System;
using System.Collections.Generic;
using System.Text;


namespace LanvaRen.UEM.DeviceSampling.Models.V2.Resource
{
    /// <summary>
    /// Resource status message sample model.
    /// </summary>
    [Serializable]
    public class ResourceStatusMessageSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Gets the instance of <see cref="SampleTypes.Unknown"/>.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// Gets or sets the list of resource statuses.
        /// </summary>
        public List<ResourceStatus> ResourceStatuses { get; set; }

        /// <summary>
        /// Gets the value of this instance to compute hash.
        /// </summary>
        /// <param name="stringBuilder"> StringBuilder instanace. </param>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null list hashes the same as an empty list, as the sample type alone.
            if (ResourceStatuses != null)
            {
                foreach (ResourceStatus resourceStatus in ResourceStatuses)
                {
                    // The field order fixes the hash input, so changing it changes every resulting
                    // hash. A null Name appends nothing.
                    stringBuilder.Append(resourceStatus.ResourceUuid);
                    stringBuilder.Append(resourceStatus.Name);
                    stringBuilder.Append(resourceStatus.ResourceActionStatus);
                    stringBuilder.Append(resourceStatus.Action);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
