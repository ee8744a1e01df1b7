/*
 * Models a certificate authority creation event that pairs a nested CertificateAuthority record
 * with a sequence number, both required and mapped to protobuf fields 1 and 2 and JSON under
 * snake_case names. Both setters pass the incoming value through Validator.ValidateAndReturn with
 * its wire name and store the result. Equality and hashing build an anonymous key from the two
 * properties, so the nested record is compared through its own Equals and GetHashCode.
 */
#pragma warning disable CS0219, CS8618, CS0235

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using Newtonsoft.Json;
    using ProtoBuf;

    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.certificate_authority_create", SchemaUri = "avro://uem/certificate_authority_create")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemCertificateAuthorityCreate", Origin = "uem.certificate_authority_create.proto")]
    public sealed class CertificateAuthorityCreate : IEquatable<CertificateAuthorityCreate>, ICertificateAuthorityEvent, IEvent, IValidatable, IValidatableInternal
    {
        private CertificateAuthority _CertificateAuthorityField;
        private long _SequenceNumberField;

        [Alias("certificate_authority", IsNullable = false)]
        [ProtoMember(1, Name = "certificate_authority")]
        [JsonProperty("certificate_authority"), System.Text.Json.Serialization.JsonPropertyName("certificate_authority")]
        public CertificateAuthority CertificateAuthority
        {
            get { return this._CertificateAuthorityField; }
            set { this._CertificateAuthorityField = Validator.ValidateAndReturn(this, @"certificate_authority", value, isNullable: false); }
        }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(2, Name = "sequence_number")]
        [JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get { return this._SequenceNumberField; }
            set { this._SequenceNumberField = Validator.ValidateAndReturn(this, @"sequence_number", value, isNullable: false); }
        }

        /// <summary>
        /// Each instance gets its own empty error map, reachable only through IValidatableInternal.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Returns true if values are equal.
        /// </summary>
        public static bool operator ==(CertificateAuthorityCreate left, CertificateAuthorityCreate right) => Equals(left, right);

        /// <summary>
        /// Returns false if values are equal.
        /// </summary>
        public static bool operator !=(CertificateAuthorityCreate left, CertificateAuthorityCreate right) => !Equals(left, right);

        /// <inheritdoc/>
        public bool Equals(CertificateAuthorityCreate other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <inheritdoc/>
        public override bool Equals(object obj) => Equals(obj as CertificateAuthorityCreate);

        /// <inheritdoc/>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Delegates to Validator.ConvertErrorMap with this instance, a null second argument and
        /// the caller's group name.
        /// </summary>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<CertificateAuthorityCreate>(this, null, groupName);

        /// <summary>
        /// Two events with the same sequence number are equal only if their nested records compare
        /// equal; a null CertificateAuthority on both sides still counts as a match.
        /// </summary>
        private object GetUniqueKeys() => new
        {
            CertificateAuthority,
            SequenceNumber
        };

        /// <summary>
        /// Both names resolve at runtime through dynamic, so a missing member throws after any
        /// earlier assignment has already passed through its setter.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.CertificateAuthority = value.CertificateAuthority;
            this.SequenceNumber = value.SequenceNumber;
        }
    }
}
