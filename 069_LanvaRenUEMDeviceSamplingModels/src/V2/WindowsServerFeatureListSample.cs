/*
 * Holds a list of Windows server feature entries and flattens it into a string that starts with a
 * fixed label and then gives each feature's name and install state, sorted by name. Its validator
 * checks each entry with the entity's own validator when the list is present.
 */
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServerFeatures;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsServerFeatureListSample : InterrogatorTypedSample
    {
        private const string WindowsServerFeatureListSampleType = "WindowsServerFeatureListSample";
            
        public override SampleTypes SampleType => SampleTypes.Unknown;

        public IList<WindowsServerFeatureEntity> WindowsServerFeatureEntities { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // SampleType is Unknown, so the string starts with this label rather than the enum
            // name Unknown that WindowsWmiSample writes.
            stringBuilder.Append(WindowsServerFeatureListSampleType);

            if (WindowsServerFeatureEntities != null)
            {
                // Sorting by name makes the result independent of list order, and because OrderBy
                // is stable, entries with equal names keep their list order.
                foreach (var value in WindowsServerFeatureEntities.OrderBy(x => x.Name))
                {
                    stringBuilder.Append(value.Name);
                    stringBuilder.Append(value.InstallState.ToString());
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<WindowsServerFeatureListSample>
        {
            private Validator()
            {
                // A null list skips the per-entry rules and passes validation.
                When(s => s.WindowsServerFeatureEntities != null,
                () => RuleForEach(s => s.WindowsServerFeatureEntities).SetValidator(WindowsServerFeatureEntity.Validator.Instance));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
