/*
 * Extends the managed media list sample with selected and deleted media identifiers, each held as
 * a dictionary that maps a key to a list of identifiers. GetSampleValueToComputeHash writes both
 * dictionaries as sorted text, selected first, then a bar, then deleted, before the base method
 * appends its part. The Validator checks each entry and requires at least one of the two
 * dictionaries to have a key.
 */
using System.Linq;
using System.Text;
using FluentValidation;

using System.Collections.Generic;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class SelectiveManagedMediaListSample : ManagedMediaListSample
    {
        public Dictionary<string, List<string>> SelectedMediaIdentifiers { get; set; }

        public Dictionary<string, List<string>> DeletedMediaIdentifiers { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);

            if (this.SelectedMediaIdentifiers != null)
            {
                // Keys are sorted and hashed, and identifiers within each key are sorted.
                foreach(string eventType in this.SelectedMediaIdentifiers.Keys.OrderBy(k => k))
                {
                    // For selected {b: [y, x], a: null}, this writes a:;b:x,y,; where each key
                    // ends with a semicolon and each identifier with a comma.
                    stringBuilder.Append(eventType).Append(':');
                    // A null list under a key is treated as empty.
                    foreach(string mediaIdentifier in (this.SelectedMediaIdentifiers[eventType] ?? new List<string>()).OrderBy(s=>s))
                        stringBuilder.Append(mediaIdentifier).Append(',');
                    stringBuilder.Append(';');
                }
            }

            // Deleted identifiers are appended after selected ones, behind a separator.
            stringBuilder.Append('|');
            if (this.DeletedMediaIdentifiers != null)
            {
                // Uses the same key and identifier format as the selected loop, so equal
                // dictionaries yield equal text on both sides of the bar.
                foreach (string eventType in this.DeletedMediaIdentifiers.Keys.OrderBy(k => k))
                {
                    stringBuilder.Append(eventType).Append(':');
                    foreach (string mediaIdentifier in (this.DeletedMediaIdentifiers[eventType] ?? new List<string>()).OrderBy(s => s))
                        stringBuilder.Append(mediaIdentifier).Append(',');
                    stringBuilder.Append(';');
                }
            }

            return base.GetSampleValueToComputeHash(stringBuilder);
        }

        internal sealed class Validator : AbstractValidator<SelectiveManagedMediaListSample>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                RuleForEach(s => s.Entries).SetValidator(ManagedMediaEntry.Validator.Instance).When(s => s.Entries != null);

                // The rule counts keys, not identifiers, so a dictionary whose only key holds an
                // empty list satisfies it; it fails only when both dictionaries are null or empty.
                RuleFor(s => s.SelectedMediaIdentifiers).Must(
                    (selectiveManagedApplicationList, selectedIdentifiers) =>
                    (selectedIdentifiers != null && selectedIdentifiers.Count > 0) ||
                    (selectiveManagedApplicationList.DeletedMediaIdentifiers != null && selectiveManagedApplicationList.DeletedMediaIdentifiers.Count > 0))
                    .WithName("SelectedMediaIdentifiers & DeletedMediaIdentifiers")
                    .WithMessage("Both SelectedMediaIdentifiers & DeletedMediaIdentifiers should not be empty");
            }
        }
    }
}
