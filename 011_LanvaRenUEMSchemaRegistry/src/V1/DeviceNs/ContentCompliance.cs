using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("device_ns.content_compliance", SchemaUri = "avro://device_ns/content_compliance")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "DeviceContentCompliance", Origin = "device_ns.content_compliance.proto")]
	public sealed class ContentCompliance : IEquatable<ContentCompliance>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		private bool? _IsLatestNonCompliantField;
		private bool? _IsRequiredNonCompliantField;

		[Alias("is_latest_non_compliant", IsNullable = true)]
		[ProtoBuf.ProtoMember(1, Name = "is_latest_non_compliant")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("is_latest_non_compliant")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_latest_non_compliant")]
		public bool? IsLatestNonCompliant {
			get { return _IsLatestNonCompliantField; }
			set { _IsLatestNonCompliantField = Validator.ValidateAndReturn<ContentCompliance, bool?>(this, "is_latest_non_compliant", value, true); }
		}

		[Alias("is_required_non_compliant", IsNullable = true)]
		[ProtoBuf.ProtoMember(2, Name = "is_required_non_compliant")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("is_required_non_compliant")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_required_non_compliant")]
		public bool? IsRequiredNonCompliant {
			get { return _IsRequiredNonCompliantField; }
			set { _IsRequiredNonCompliantField = Validator.ValidateAndReturn<ContentCompliance, bool?>(this, "is_required_non_compliant", value, true); }
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(ContentCompliance left, ContentCompliance right) {
			return Equals(left, right);
		}

		public static bool operator !=(ContentCompliance left, ContentCompliance right) {
			return !Equals(left, right);
		}

		public bool Equals(ContentCompliance other) {
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj) {
			return Equals(obj as ContentCompliance);
		}

		public override int GetHashCode() {
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap<ContentCompliance>(this, null, groupName);
		}

		private object GetUniqueKeys() {
			return new { IsLatestNonCompliant, IsRequiredNonCompliant };
		}

		private void SetUniqueKeys(dynamic value) {
			IsLatestNonCompliant = value.IsLatestNonCompliant;
			IsRequiredNonCompliant = value.IsRequiredNonCompliant;
		}
	}
}
