/*
 * Carries one P2P BranchCache reading as an InterrogatorTypedSample. It also holds a
 * FluentValidation validator for the sample and a method that turns the sample's fields into a
 * string for hashing. The validator is reached only through its static Instance. Building the hash
 * string does not run the validator, so the two work independently.
 */
using System;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Sample class that represents the "P2P BranchCache" windows sampler on the enterprise side.
    /// </summary>
    [Serializable]
    public class P2PBranchCacheSample : InterrogatorTypedSample
    {
        /// <summary>
        /// The constructor is private, so callers cannot create their own validator and must use
        /// the shared Instance.
        /// </summary>
        internal sealed class Validator : AbstractValidator<P2PBranchCacheSample>
        {
            /// <summary>
            /// IsInEnum fails for any numeric value that is not defined in the enum. For BlobUuid,
            /// NotEmpty rejects Guid.Empty. For the two byte counts, zero passes and only negative
            /// values fail.
            /// </summary>
            private Validator()
            {
                // Bundle Identifier must not be empty.
                RuleFor(s => s.BundleIdentifier)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(BundleIdentifier));

                // Enabled must not be specified as Unknown.
                RuleFor(s => s.Enabled)
                    .IsInEnum()
                    .WithName(nameof(Enabled));

                // Blob UUID must not be empty
                RuleFor(s => s.BlobUuid)
                    .NotNull()
                    .NotEmpty()
                    .WithName(nameof(BlobUuid));

                // Bytes from cache must not be negative
                RuleFor(s => s.BytesFromCache)
                    .NotNull()
                    .GreaterThanOrEqualTo(0)
                    .WithName(nameof(BytesFromCache));

                // Bytes from server must not be negative
                RuleFor(s => s.BytesFromServer)
                    .NotNull()
                    .GreaterThanOrEqualTo(0)
                    .WithName(nameof(BytesFromServer));

                // OriginSourceType must be specified.
                RuleFor(s => s.OriginSourceType)
                    .IsInEnum()
                    .WithName(nameof(OriginSourceType));
            }

            internal static Validator Instance { get; } = new();
        }

        public override SampleTypes SampleType => SampleTypes.P2PBranchCache;
        public Guid BlobUuid { get; set; }
        public BranchCacheEnabled Enabled { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long BytesFromCache { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long BytesFromServer { get; set; }

        public OriginSourceType OriginSourceType { get; set; }

        /// <summary>
        /// System.Text.Json leaves this property out of the output when it is null, which is also a
        /// value the validator rejects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string BundleIdentifier { get; set; }

        public Guid ApplicationUuid { get; set; }
        public string Version { get; set; }
        public Boolean IsEnriched { get; set; }

        /// <summary>
        /// Appends the fields in a fixed order with no separators, then returns the builder's whole
        /// text. Any text already in the builder is therefore part of the result. BundleIdentifier
        /// is not appended.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Enums are appended by member name and Guids in the default hyphenated form. A null
            // Version appends nothing, and IsEnriched appends True or False.
            stringBuilder.Append(SampleType)
                .Append(BlobUuid)
                .Append(Enabled.ToString())
                .Append(BytesFromCache)
                .Append(BytesFromServer)
                .Append(OriginSourceType.ToString())
                .Append(ApplicationUuid)
                .Append(Version)
                .Append(IsEnriched);
            return stringBuilder.ToString();
        }
    }
}
