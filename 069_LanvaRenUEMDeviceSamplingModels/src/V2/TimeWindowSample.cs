/*
 * Holds a collection of TimeWindowStatus entries as a typed sample. The hash string starts with
 * the sample type, then appends each window's UUID, version, status and last update time in
 * enumeration order. The validator runs the TimeWindowStatus validator over every element when the
 * collection is set.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Represents a time window sample.
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Entity class and validations are expected to use many classes")]
    public class TimeWindowSample : InterrogatorTypedSample
    {
        public ICollection<TimeWindowStatus> TimeWindows { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public override SampleTypes SampleType => SampleTypes.TimeWindowSample;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null collection contributes only the sample type, the same string an empty one
            // gives.
            if (TimeWindows != null)
            {
                // Nothing is sorted, so the same windows in another order produce a different
                // string.
                foreach (var item in TimeWindows)
                {
                    stringBuilder.Append(item.TimeWindowUuid)
                        .Append(item.Version)
                        .Append(item.Status)
                        .Append(item.LastUpdatedOn);
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<TimeWindowSample>
        {
            internal static Validator Instance { get; } = new Validator();

            [SuppressMessage("Microsoft.Performance", "CA1501:AvoidExcessiveInheritance")]
            private Validator()
            {
                // The When guard skips the per-element rules for a null TimeWindows, so a null
                // collection passes.
                RuleForEach(s => s.TimeWindows)
                    .SetValidator(TimeWindowStatus.Validator.Instance)
                    .When(s => s.TimeWindows != null);
            }
        }
    }
}
