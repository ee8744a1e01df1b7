/*
 * Carries a list of targeted system update entries as one sample and turns it into a hash input
 * string. The string starts with the sample type and then appends each entry's fields through
 * TargetedSystemUpdateHashHelper in Uuid order, so reordering the list does not change it. The
 * nested validator checks each entry with TargetedSystemUpdate.Validator.Instance and rejects
 * repeated ExternalUpdateUuid values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using JsonSubTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.DeviceSampling.Models.Extensions.Validation;
using FluentValidation.Results;
using FluentValidation.Validators;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates
{
    public sealed class TargetedSystemUpdateListSample : InterrogatorTypedSample
    {
        [System.Text.Json.Serialization.JsonPropertyName("targeted_system_updates")]
        [Newtonsoft.Json.JsonProperty("targeted_system_updates")]
        public List<TargetedSystemUpdate> TargetedSystemUpdates { get; set; }

        public override SampleTypes SampleType => SampleTypes.Unknown;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null list and an empty list both yield only the sample type, so they hash alike.
            if (TargetedSystemUpdates is null || TargetedSystemUpdates.Count == 0)
            {
                return stringBuilder.ToString();
            }

            // Sorting by Uuid makes the output independent of list order: entries [B, A] and [A,
            // B] produce the same string.
            foreach (var update in TargetedSystemUpdates.OrderBy(u => u.Uuid)) 
            { 
                TargetedSystemUpdateHashHelper.AppendUpdatePropertiesForHash(stringBuilder, update);
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<TargetedSystemUpdateListSample>
        {
            /// <summary>
            /// Only ExternalUpdateUuid is checked for repeats. For values A, A, B, Distinct gives 2
            /// against a count of 3 and the rule fails, while a null list passes both rules.
            /// </summary>
            private Validator()
            {
                // Validate each update
                RuleForEach(s => s.TargetedSystemUpdates)
                    .SetValidator(TargetedSystemUpdate.Validator.Instance)
                    .When(s => s.TargetedSystemUpdates != null);

                // Guard: no duplicate ExternalUpdateUuid within a sample
                RuleFor(x => x.TargetedSystemUpdates)
                    .Must(updates => updates == null || updates.Select(u => u.ExternalUpdateUuid).Distinct().Count() == updates.Count)
                    .WithMessage("TargetedSystemUpdates must not contain duplicate ExternalUpdateUuid values.");
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
