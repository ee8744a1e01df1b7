/*
 * Adds a list of selected application identifiers to the managed application feedback sample and
 * puts the sample type and those identifiers, sorted, ahead of the base hash input.
 */
using System.Linq;
using System.Text;
using FluentValidation;

using System.Collections.Generic;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class SelectiveManagedApplicationFeedbackSample : ManagedApplicationFeedbackSample
    {
        public List<AppIdentifier> SelectedAppIdentifiers { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);

            if (this.SelectedAppIdentifiers != null)
            {
                // Sorting makes list order irrelevant to the hash, and a null list adds nothing.
                foreach (AppIdentifier appIdentifier in this.SelectedAppIdentifiers.OrderBy(s => s.ApplicationIdentifier))
                {
                    stringBuilder.Append(appIdentifier.ApplicationIdentifier);
                }
            }

            return base.GetSampleValueToComputeHash(stringBuilder);
        }
    }
}
