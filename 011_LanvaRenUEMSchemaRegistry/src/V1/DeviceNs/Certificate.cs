using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("device_ns.certificate", SchemaUri = "avro://device_ns/certificate")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceCertificate", Origin = "device_ns.certificate.proto")]
	public sealed class Certificate : IComparable<Certificate>, IEquatable<Certificate>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		private Guid _UuidField;
		private string _SubjectNameField;
		private string _ThumbprintField;
		private string _IssuerNameField;
		private DateTimeOffset _ValidFromField;
		private DateTimeOffset _ValidUntilField;
		private SupportedCertificateStatus _StatusField;
		private bool? _IsIdentityField;
		private Guid? _ProfileUuidField;
		private Guid? _AuthorityUuidField;
		private SupportedCertificateContext _CertificateContextField;
		private string _BundleIdentifierField;

		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid Uuid {
			get { return _UuidField; }
			set { _UuidField = Validator.ValidateAndReturn<Certificate, Guid>(this, "uuid", value, false); }
		}

		[Alias("uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "uuid")]
		[Newtonsoft.Json.JsonProperty("uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
		public string SerializedUuid {
			get { return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>(); }
			set { Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
		}

		[Alias("subject_name", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "subject_name")]
		[Newtonsoft.Json.JsonProperty("subject_name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("subject_name")]
		public string SubjectName {
			get { return _SubjectNameField; }
			set { _SubjectNameField = Validator.ValidateAndReturn<Certificate, string>(this, "subject_name", value, false); }
		}

		[Alias("thumbprint", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "thumbprint")]
		[Newtonsoft.Json.JsonProperty("thumbprint")]
		[global::System.Text.Json.Serialization.JsonPropertyName("thumbprint")]
		public string Thumbprint {
			get { return _ThumbprintField; }
			set { _ThumbprintField = Validator.ValidateAndReturn<Certificate, string>(this, "thumbprint", value, false); }
		}

		[Alias("issuer_name", IsNullable = false)]
		[ProtoBuf.ProtoMember(4, Name = "issuer_name")]
		[Newtonsoft.Json.JsonProperty("issuer_name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("issuer_name")]
		public string IssuerName {
			get { return _IssuerNameField; }
			set { _IssuerNameField = Validator.ValidateAndReturn<Certificate, string>(this, "issuer_name", value, false); }
		}

		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset ValidFrom {
			get { return _ValidFromField; }
			set { _ValidFromField = Validator.ValidateAndReturn<Certificate, DateTimeOffset>(this, "valid_from", value, false); }
		}

		[Alias("valid_from", IsNullable = false)]
		[ProtoBuf.ProtoMember(5, Name = "valid_from")]
		[Newtonsoft.Json.JsonProperty("valid_from")]
		[global::System.Text.Json.Serialization.JsonPropertyName("valid_from")]
		public string SerializedValidFrom {
			get { return ConvertLogicalType.ToSerializedIso8601Utc(ValidFrom) ?? DefaultValue.For<string>(); }
			set { ValidFrom = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<DateTimeOffset>(); }
		}

		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset ValidUntil {
			get { return _ValidUntilField; }
			set { _ValidUntilField = Validator.ValidateAndReturn<Certificate, DateTimeOffset>(this, "valid_until", value, false); }
		}

		[Alias("valid_until", IsNullable = false)]
		[ProtoBuf.ProtoMember(6, Name = "valid_until")]
		[Newtonsoft.Json.JsonProperty("valid_until")]
		[global::System.Text.Json.Serialization.JsonPropertyName("valid_until")]
		public string SerializedValidUntil {
			get { return ConvertLogicalType.ToSerializedIso8601Utc(ValidUntil) ?? DefaultValue.For<string>(); }
			set { ValidUntil = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<DateTimeOffset>(); }
		}

		[Alias("status", IsNullable = false)]
		[ProtoBuf.ProtoMember(7, Name = "status")]
		[Newtonsoft.Json.JsonProperty("status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("status")]
		public SupportedCertificateStatus Status {
			get { return _StatusField; }
			set { _StatusField = Validator.ValidateAndReturn<Certificate, SupportedCertificateStatus>(this, "status", value, false); }
		}

		[Alias("is_identity", IsNullable = true)]
		[ProtoBuf.ProtoMember(8, Name = "is_identity")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("is_identity")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_identity")]
		public bool? IsIdentity {
			get { return _IsIdentityField; }
			set { _IsIdentityField = Validator.ValidateAndReturn<Certificate, bool?>(this, "is_identity", value, true); }
		}

		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid? ProfileUuid {
			get { return _ProfileUuidField; }
			set { _ProfileUuidField = Validator.ValidateAndReturn<Certificate, Guid?>(this, "profile_uuid", value, true); }
		}

		[Alias("profile_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(9, Name = "profile_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("profile_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("profile_uuid")]
		public string SerializedProfileUuid {
			get { return ConvertLogicalType.ToSerializedUuid(ProfileUuid); }
			set { ProfileUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}

		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid? AuthorityUuid {
			get { return _AuthorityUuidField; }
			set { _AuthorityUuidField = Validator.ValidateAndReturn<Certificate, Guid?>(this, "authority_uuid", value, true); }
		}

		[Alias("authority_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(10, Name = "authority_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("authority_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("authority_uuid")]
		public string SerializedAuthorityUuid {
			get { return ConvertLogicalType.ToSerializedUuid(AuthorityUuid); }
			set { AuthorityUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}

		[Alias("certificate_context", IsNullable = false)]
		[ProtoBuf.ProtoMember(11, Name = "certificate_context")]
		[Newtonsoft.Json.JsonProperty("certificate_context")]
		[global::System.Text.Json.Serialization.JsonPropertyName("certificate_context")]
		public SupportedCertificateContext CertificateContext {
			get { return _CertificateContextField; }
			set { _CertificateContextField = Validator.ValidateAndReturn<Certificate, SupportedCertificateContext>(this, "certificate_context", value, false); }
		}

		[Alias("bundle_identifier", IsNullable = true)]
		[ProtoBuf.ProtoMember(12, Name = "bundle_identifier")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("bundle_identifier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("bundle_identifier")]
		public string BundleIdentifier {
			get { return _BundleIdentifierField; }
			set { _BundleIdentifierField = Validator.ValidateAndReturn<Certificate, string>(this, "bundle_identifier", value, true); }
		}

		[Alias("unique_hash", IsNullable = false)]
		[ProtoBuf.ProtoMember(13, Name = "unique_hash")]
		[Newtonsoft.Json.JsonProperty("unique_hash")]
		[global::System.Text.Json.Serialization.JsonPropertyName("unique_hash")]
		public byte[] UniqueHash {
			get { return ComputedValue.Sha256Bytes(new object[] { Uuid, CertificateContext, BundleIdentifier }); }
			private set { }
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(Certificate left, Certificate right) {
			return Equals(left, right);
		}

		public static bool operator !=(Certificate left, Certificate right) {
			return !Equals(left, right);
		}

		public int CompareTo(Certificate other) {
			if (other == null) {
				return 1;
			}
			int result = 0;
			result = StructuralComparisons.StructuralComparer.Compare(UniqueHash, other.UniqueHash);
			if (result != 0) {
				return result;
			}
			return 0;
		}

		public bool Equals(Certificate other) {
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj) {
			return Equals(obj as Certificate);
		}

		public override int GetHashCode() {
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap<Certificate>(this, null, groupName);
		}

		private object GetUniqueKeys() {
			return new { Uuid, CertificateContext, BundleIdentifier };
		}

		private void SetUniqueKeys(dynamic value) {
			Uuid = value.Uuid;
			CertificateContext = value.CertificateContext;
			BundleIdentifier = value.BundleIdentifier;
		}
	}
}
