/*
 * Extends the managed application list sample with lists of selected and deleted application
 * identifiers. GetSampleValueToComputeHash frames both lists with markers and writes each
 * identifier sorted and length-prefixed, then the base method adds its part. The Validator checks
 * each entry and requires at least one of the two lists to be non-empty.
 */
using System.Linq;
using System.Text;
using FluentValidation;

using System.Collections.Generic;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class SelectiveManagedApplicationListSample : ManagedApplicationListSample
    {
        public List<AppIdentifier> SelectedAppIdentifiers { get; set; }

        public List<AppIdentifier> DeletedAppIdentifiers { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);

            stringBuilder.Append("|S:");
            if (this.SelectedAppIdentifiers != null)
            {
                // With selected [b, a] and deleted null, the segment is |S:1:a1:b|D:|; a null
                // identifier is written as 0: because it is replaced by an empty string.
                foreach (AppIdentifier appIdentifier in this.SelectedAppIdentifiers.OrderBy(s => s.ApplicationIdentifier))
                {
                    string identifier = appIdentifier.ApplicationIdentifier ?? string.Empty;
                    stringBuilder.Append(identifier.Length).Append(':').Append(identifier);
                }
            }

            // Deleted identifiers follow selected ones after their own list marker, and each
            // identifier is length-prefixed, so moving an identifier between the lists changes the hash.
            stringBuilder.Append("|D:");
            if (this.DeletedAppIdentifiers != null)
            {
                foreach (AppIdentifier appIdentifier in this.DeletedAppIdentifiers.OrderBy(s => s.ApplicationIdentifier))
                {
                    string identifier = appIdentifier.ApplicationIdentifier ?? string.Empty;
                    stringBuilder.Append(identifier.Length).Append(':').Append(identifier);
                }
            }
            // The closing bar ends the deleted list and keeps it apart from whatever the base
            // method appends.
            stringBuilder.Append('|');

            return base.GetSampleValueToComputeHash(stringBuilder);
        }

        internal sealed class Validator : AbstractValidator<SelectiveManagedApplicationListSample>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                RuleForEach(s => s.Entries).SetValidator(ManagedApplicationEntry.Validator.Instance).When(s => s.Entries != null);

                // The rule passes when either list has at least one identifier, so an empty
                // selected list with deleted [x] is valid. A failure is reported on
                // SelectedAppIdentifiers under the combined name.
                RuleFor(s => s.SelectedAppIdentifiers).Must(
                    (selectiveManagedApplicationList, selectedIdentifiers) => 
                    (selectedIdentifiers != null && selectedIdentifiers.Count > 0)|| 
                    (selectiveManagedApplicationList.DeletedAppIdentifiers != null && selectiveManagedApplicationList.DeletedAppIdentifiers.Count > 0))
                    .WithName("SelectedAppIdentifiers & DeletedAppIdentifiers")
                    .WithMessage("Both SelectedAppIdentifiers & DeletedAppIdentifiers should not be empty"); 
            }
        }
    }
}
