/*
 * Holds a list of Windows service samples and turns it into one text value for hashing: a fixed
 * type tag followed by each entry's fields, in name order. The nested validator checks every entry
 * with the single-service validator when the list is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FluentValidation;
using JetBrains.Annotations;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices
{
    [Serializable]
    public class WindowsServiceListSample : InterrogatorTypedSample
    {
        public const string WindowsServiceListSampleType = "WindowsServiceListSample";

        public override SampleTypes SampleType => SampleTypes.Unknown;

        public IList<WindowsServiceSample> WindowsServiceEntries { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(WindowsServiceListSampleType);
            if (WindowsServiceEntries != null)
            {
                // Sorting by Name makes the text independent of the order the entries arrive in;
                // entries with equal names keep their list order because OrderBy is stable.
                foreach (var windowsService in WindowsServiceEntries.OrderBy(x => x.Name))
                {
                    windowsService.AppendSampleValue(stringBuilder);
                }
            }
            // Returns the whole builder, so any text already in the passed builder is part of the
            // result.
            return stringBuilder.ToString();
        }

        [UsedImplicitly]
        internal sealed class Validator : AbstractValidator<WindowsServiceListSample>
        {
            internal static Validator Instance { get; } = new Validator();

            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                RuleForEach(s => s.WindowsServiceEntries)
                    .SetValidator(WindowsServiceSample.Validator.Instance).When(s => s.WindowsServiceEntries != null);
            }
        }
    }
}
