/*
 * Describes the managed media items reported for a device and a list sample that carries them.
 * Both types map to JSON for System.Text.Json and Newtonsoft.Json, and each has a FluentValidation
 * validator. The list validator applies the entry validator to each element only when the list is
 * present. The string method walks the entries in list order and appends ten fields from each into
 * the caller's builder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using LanvaRen.UEM.DeviceSampling.Models.V2;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    [Serializable]
    public class ManagedMediaEntry
    {
        /// <summary>
        /// NumberConverter handles reading and writing this nullable number, and a null value is
        /// left out of written System.Text.Json output.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? ItunesStoreId { get; set; }

        /// <summary>
        /// Both attributes give the same key, so Newtonsoft.Json and System.Text.Json both use
        /// "installation_state" for this property.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("installation_state")]
        [JsonPropertyName("installation_state")]
        public ManagedStatus State { get; set; }

        [Newtonsoft.Json.JsonProperty("persistent_identifier")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("persistent_identifier")]
        public string PersistentId { get; set; }
        /// <summary>
        /// Kind, BookUUID and BookType have no ignore condition, so they are always written, and an
        /// unset BookUUID is written as its default Guid.
        /// </summary>
        public MediaKind Kind { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Version { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Author { get; set; }
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Title { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? HasConfiguration { get; set; }
        public Guid BookUUID { get; set; }
        public ManagedMediaBookType BookType { get; set; }

        /// <summary>
        /// The private constructor allows only the static Instance, which is built once on first
        /// use. IsInEnum fails when State holds a number that is not a defined ManagedStatus
        /// member, such as a value cast from an out-of-range integer. WithName sets the name used
        /// in its message.
        /// </summary>
        internal sealed class Validator : AbstractValidator<ManagedMediaEntry>
        {
            private Validator()
            {
                RuleFor(s => s.State).IsInEnum().WithName("State");
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
    
    [Serializable]
    public class ManagedMediaListSample : InterrogatorTypedSample
    {
        public List<ManagedMediaEntry> Entries { get; set; }
        public override SampleTypes SampleType => SampleTypes.ManagedMedia;

        /// <summary>
        /// Appends the sample type and then ten fields per entry in list order, and returns the
        /// builder's whole text, so any content already in the builder is included. Null fields add
        /// nothing, and enums add their ToString text. A null Entries list yields only the sample
        /// type. Changing the field order changes the string.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            if (Entries != null)
            {
                foreach (var entry in Entries)
                {
                    stringBuilder.Append(entry.ItunesStoreId);
                    stringBuilder.Append(entry.State);
                    stringBuilder.Append(entry.PersistentId);
                    stringBuilder.Append(entry.Kind);
                    stringBuilder.Append(entry.Version);
                    stringBuilder.Append(entry.Author);
                    stringBuilder.Append(entry.Title);
                    stringBuilder.Append(entry.HasConfiguration);
                    stringBuilder.Append(entry.BookType);
                    stringBuilder.Append(entry.BookUUID);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Built once like the entry validator. An empty list passes with nothing to check.
        /// </summary>
        internal sealed class Validator : AbstractValidator<ManagedMediaListSample>
        {
            private Validator()
            {
                // Iterate over entries only if they are not null (i.e. the node is not empty and not missing)
                When(s => s.Entries != null, () => {
                    RuleForEach(s => s.Entries).SetValidator(ManagedMediaEntry.Validator.Instance);
                });
            }
            
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
