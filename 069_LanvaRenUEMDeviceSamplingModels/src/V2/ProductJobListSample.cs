/*
 * Holds the product jobs considered during an interrogation as an InterrogatorTypedSample. A
 * validator requires a non-empty list, and a hash method flattens every job's fields into one
 * string. Hashing does not depend on validation having run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// List of product jobs profiles assigned or considered during the realization of the curren device interrogation.
    /// </summary>
    [Serializable]
    public class ProductJobListSample : InterrogatorTypedSample
    {
        internal sealed class Validator : AbstractValidator<ProductJobListSample>
        {
            /// <summary>
            /// Rejects a null list and, through NotEmpty, a list with no items. The individual
            /// entries are not checked here.
            /// </summary>
            private Validator()
            {
                // Product Job Entries must not be empty.
                RuleFor(s => s.ProductJobEntries)
                    .NotNull()
                    .NotEmpty();
            }

            internal static Validator Instance { get; } = new();
        }

        public override SampleTypes SampleType => SampleTypes.PolicyList;
        public List<ProductJobEntity> ProductJobEntries { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // This null check is still needed because hashing does not call the validator. A null
            // list contributes nothing after the type name.
            if (ProductJobEntries != null)
            {
                // Each job adds twelve values in a fixed order with no separators. Null strings
                // append nothing, and the enums append their member names.
                foreach (var entry in ProductJobEntries)
                {
                    stringBuilder.Append(entry.Uuid);
                    stringBuilder.Append(entry.Logs);
                    stringBuilder.Append(entry.Status);
                    stringBuilder.Append(entry.ProductUuid);
                    stringBuilder.Append(entry.ProductVersion);
                    stringBuilder.Append(entry.RetryCount);
                    stringBuilder.Append(entry.Force);
                    stringBuilder.Append(entry.ErrorCode);
                    stringBuilder.Append(entry.ErrorMessage);
                    // UpdatedAt is formatted with the current culture's date and time pattern, so
                    // the same value can produce different strings under different cultures.
                    stringBuilder.Append(entry.UpdatedAt);
                    stringBuilder.Append(entry.ReprocessCount);
                    stringBuilder.Append(entry.ComplianceStatus);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
