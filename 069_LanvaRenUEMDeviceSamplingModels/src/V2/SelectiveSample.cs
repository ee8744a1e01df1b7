using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using FluentValidation;
using Newtonsoft.Json;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Represents data for selective sampling comparison.
    /// Use it to compare specified device samples against current device samples.
    /// Supports two modes:
    /// 1) when ReplaceByIdentifiers contains property and value pairs, then the matching samples are hashed for comparison.
    /// 2) when DeleteByIdentifiers contains property and value pairs, then the identified samples are removed.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public sealed class SelectiveSample<TSample> : BaseSample, ISelectiveSample where TSample : BaseSample
    {
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<TSample> Samples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<Dictionary<string, string>> ReplaceByIdentifiers { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<Dictionary<string, string>> DeleteByIdentifiers { get; set; }

        private static readonly PropertyInfo[] SampleProperties = typeof(TSample).GetProperties();

        /// <summary>
        /// Returns a Base64 SHA-256 digest, not the raw concatenation, so callers get a
        /// fixed-length value whatever the sample count.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            using var incrementalSha256Hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
            // Delete identifiers are the actual sample UUID, unique in scope and
            // should be used in appending samples so that sample delete can be computed
            if (this.DeleteByIdentifiers != null && this.DeleteByIdentifiers.Count > 0)
            {
                foreach (var pair in this.DeleteByIdentifiers.SelectMany(x => x))
                {
                    stringBuilder.Append(pair.Key).Append(pair.Value);
                }
            }
            // Whatever the caller already put in the builder is hashed together with the delete
            // pairs, so this step must run before the builder is cleared.
            incrementalSha256Hash.AppendData(Encoding.UTF8.GetBytes(stringBuilder.ToString()));

            if (this.Samples != null && this.Samples.Count > 0)
            {
                stringBuilder.Clear();
                // A sample is kept when every pair of at least one identifier set matches its
                // property text, ignoring case. A null ReplaceByIdentifiers keeps no sample and a null
                // property value never matches; a key that is not a property name throws here.
                foreach (var sampleHash in this.Samples
                    .Where(sample => this.ReplaceByIdentifiers != null && this.ReplaceByIdentifiers.Any(
                        identifiers => identifiers.All(i => string.Equals(SampleProperties.Single(p => p.Name == i.Key).GetValue(sample)?.ToString(), i.Value, StringComparison.OrdinalIgnoreCase)))
                    ).Select(sample => new { Item = sample, Hash = sample.GetSampleValueToComputeHash(stringBuilder) }).Select(x => x.Hash))
                {
                    incrementalSha256Hash.AppendData(Encoding.UTF8.GetBytes(sampleHash));
                    // Clearing after each sample keeps one sample's text out of the next sample's
                    // hash input.
                    stringBuilder.Clear();
                }
            }

            return Convert.ToBase64String(incrementalSha256Hash.GetHashAndReset());
        }

        internal sealed class Validator : AbstractValidator<SelectiveSample<TSample>>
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
                // Together with the next rule, at least one of the replace or delete lists must be
                // non-empty; both may be present.
                RuleFor(s => s.ReplaceByIdentifiers).NotEmpty().When(s => s.DeleteByIdentifiers == null || s.DeleteByIdentifiers.Count == 0);
                RuleFor(s => s.DeleteByIdentifiers).NotEmpty().When(s => s.ReplaceByIdentifiers == null || s.ReplaceByIdentifiers.Count == 0);

                RuleFor(s => s.Samples).NotEmpty().When(s => s.ReplaceByIdentifiers != null && s.ReplaceByIdentifiers.Count > 0);

                PropertyInfo[] properties = typeof(TSample).GetProperties();
                // Each key must name a public property of TSample and each value must be
                // non-empty, which the property lookup in the hash step relies on.
                RuleForEach(s => s.ReplaceByIdentifiers).ChildRules(s => s.RuleForEach(y => y).Must(s => ValidIdentifier(s, properties)));
                RuleForEach(s => s.DeleteByIdentifiers).ChildRules(s => s.RuleForEach(y => y).Must(s => ValidIdentifier(s, properties)));
            }

            private static bool ValidIdentifier(KeyValuePair<string, string> s, PropertyInfo[] properties)
            {
                return !string.IsNullOrEmpty(s.Value) && properties.Any(x => x.Name == s.Key);
            }
        }
    }
}
