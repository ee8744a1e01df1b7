/*
 * Holds feedback entries for managed apps. Hash input is the sample type followed by each entry's
 * data and identifier, sorted by identifier so the incoming list order does not change the string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ManagedApplicationFeedbackSample : InterrogatorTypedSample
    {
        public List<FeedbackEntry> FeedbackEntries { get; set; }

        public override SampleTypes SampleType => SampleTypes.ManagedAppFeedback;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            if (FeedbackEntries != null)
            {
                // OrderBy is stable, so entries sharing an Identifier keep their list order. Every
                // element must be non-null for its key to be read.
                foreach (var feedbackEntry in FeedbackEntries.OrderBy(e => e.Identifier))
                {
                    stringBuilder.Append(feedbackEntry.FeedbackData);
                    stringBuilder.Append(feedbackEntry.Identifier);
                }
            }

            return stringBuilder.ToString();
        }
    }
}
