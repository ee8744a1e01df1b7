/*
 * Builds hash input text for a sample that carries lists of selected and deleted profile GUIDs
 * plus nested profile samples, and validates those nested profiles. GetSampleValueToComputeHash
 * appends the selected GUIDs, then the deleted GUIDs, each sorted, and then has each profile
 * append to the same builder in DeviceProfileUUID order. Because of this sorting, list order does
 * not change the result.
 */
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class SelectiveProfileListSample : BaseSample
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<Guid> SelectedProfileIdentifiers { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<Guid> DeletedProfileIdentifiers { get; set; }

        /// <summary>
        /// The returned text is the builder's whole content, including anything the caller had
        /// already put in it. A null list is skipped, so it adds the same as an empty one.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            if (this.SelectedProfileIdentifiers != null)
            {
                foreach (Guid uuid in SelectedProfileIdentifiers.OrderBy(uuid => uuid))
                {
                    stringBuilder.Append(uuid);
                }
            }

            if (this.DeletedProfileIdentifiers != null)
            {
                foreach (Guid uuid in DeletedProfileIdentifiers.OrderBy(uuid => uuid))
                {
                    stringBuilder.Append(uuid);
                }
            }

            if (this.Profiles != null)
            {
                foreach (ProfileListSample profile in this.Profiles.OrderBy(p => p.DeviceProfileUUID))
                {
                    // The profile's return value is not used; only what it appends to the shared
                    // builder reaches the final ToString.
                    profile.GetSampleValueToComputeHash(stringBuilder);
                }
            }

            return stringBuilder.ToString();
        }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<ProfileListSample> Profiles { get; set; } = new();

        internal sealed class Validator : AbstractValidator<SelectiveProfileListSample>
        {
            /// <summary>
            /// Singleton
            /// </summary>
            internal static Validator Instance
            {
                get;
            } = new();

            private Validator()
            {
                // The When guard skips the per-profile rule entirely when Profiles is null.
                RuleFor(s => s.Profiles).ForEach(p => p.SetValidator(ProfileListSample.Validator.Instance)).When(s => s.Profiles != null);
            }
        }
    }
}
