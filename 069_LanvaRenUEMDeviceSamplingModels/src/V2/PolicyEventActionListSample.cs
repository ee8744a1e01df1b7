/*
 * Wraps a list of PolicyEventActionEntity values as an InterrogatorTypedSample and builds a hash
 * input string from the list in order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class PolicyEventActionListSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.PolicyEventActionListSample;
        public List<PolicyEventActionEntity> PolicyEventActionEntries { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // A null list adds nothing after the sample type name, so it gives the same string as
            // an empty list.
            if (PolicyEventActionEntries != null)
            {
                // Each entry adds its four fields with no separator, so reordering the list
                // changes the string.
                foreach (var entry in PolicyEventActionEntries)
                {
                    stringBuilder.Append(entry.EventActionDeviceStatusId);
                    stringBuilder.Append(entry.EventActionId);
                    stringBuilder.Append(entry.VersionInstalled);
                    stringBuilder.Append(entry.Uuid);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
