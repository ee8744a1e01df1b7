/*
 * Extends the application list sample with an application group type and a list of selected
 * application identifiers. GetSampleValueToComputeHash writes the sample type, the group type and
 * the sorted, length-prefixed identifiers, then hands the builder to the base method. Both
 * GetComputedHash overloads append the group type to the builder before delegating to the base.
 * The Validator reuses the base rules and adds checks on the entries and the group type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SelectiveApplicationListSample : ApplicationListSample
    {
        public ApplicationGroupTypes AppGroupType { get; set; }

        public List<AppIdentifier> SelectedAppIdentifiers { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);
            stringBuilder.Append(this.AppGroupType);
            if (this.SelectedAppIdentifiers != null)
            {
                foreach (AppIdentifier appIdentifier in this.SelectedAppIdentifiers.OrderBy(s => s.ApplicationIdentifier))
                {
                    // Each identifier is written as its length, a colon, then its text, so com.a
                    // becomes 5:com.a; a null identifier has no length and adds only a colon.
                    stringBuilder.Append(appIdentifier.ApplicationIdentifier?.Length).Append(':').Append(appIdentifier.ApplicationIdentifier);
                }
            }
            return base.GetSampleValueToComputeHash(stringBuilder);
        }

        public override byte[] GetComputedHash(HashAlgorithm hashAlgorithm, StringBuilder stringBuilder, ref Dictionary<string, string> applicationEntryHashes)
        {
            // A null builder is replaced with a new one of capacity 64, so the group type can
            // still be placed ahead of what the base hashes.
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder(64);
            }
            stringBuilder.Append(this.AppGroupType);
            return base.GetComputedHash(hashAlgorithm, stringBuilder, ref applicationEntryHashes);
        }

        public override byte[] GetComputedHash(HashAlgorithm hashAlgorithm, StringBuilder stringBuilder)
        {
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder(64);
            }
            stringBuilder.Append(this.AppGroupType);
            return base.GetComputedHash(hashAlgorithm, stringBuilder);
        }

        internal sealed class Validator : AbstractValidator<SelectiveApplicationListSample>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                Include(ApplicationListSample.Validator.Instance);

                // Each entry is checked with ApplicationEntry's shared validator, and a null entry
                // list skips the rule; AppGroupType must then be a defined member of
                // ApplicationGroupTypes.
                RuleForEach(s => s.ApplicationEntries).SetValidator(ApplicationEntry.Validator.Instance).When(s => s.ApplicationEntries != null);
                RuleFor(s => s.AppGroupType).IsInEnum().WithName("AppGroupType");
            }
        }
    }
}
