using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Avro;
using Avro.IO;
using Avro.Specific;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using ProtoBuf;


namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	[ProtoContract(UseProtoMembersOnly=true, Name = "DeviceActivity", Origin = "device_ns.activity.proto")]
	[Alias("device_ns.activity", SchemaUri = "avro://device_ns/activity")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class Activity : IDeviceEntity, IValidatable, IValidatableInternal, IEquatable<Activity>
	{
		private DateTimeOffset? _LastCheckinAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? LastCheckinAt {
			get {
				return _LastCheckinAtField;
			}
			set {
				_LastCheckinAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "last_checkin_at", value, true);
			}
		}
		
		[Alias("last_checkin_at", IsNullable = true)]
		[ProtoMember(1, Name = "last_checkin_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("last_checkin_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("last_checkin_at")]
		public string SerializedLastCheckinAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.LastCheckinAt);
			set => this.LastCheckinAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		
		
		private DateTimeOffset? _LastEntitlementEvaluationAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? LastEntitlementEvaluationAt {
			get {
				return _LastEntitlementEvaluationAtField;
			}
			set {
				_LastEntitlementEvaluationAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "last_entitlement_evaluation_at", value, true);
			}
		}
		
		[Alias("last_entitlement_evaluation_at", IsNullable = true)]
		[ProtoMember(2, Name = "last_entitlement_evaluation_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("last_entitlement_evaluation_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("last_entitlement_evaluation_at")]
		public string SerializedLastEntitlementEvaluationAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.LastEntitlementEvaluationAt);
			set => this.LastEntitlementEvaluationAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		
		
		private DateTimeOffset? _HubLastSeenAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? HubLastSeenAt {
			get {
				return _HubLastSeenAtField;
			}
			set {
				_HubLastSeenAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "hub_last_seen_at", value, true);
			}
		}
		
		[Alias("hub_last_seen_at", IsNullable = true)]
		[ProtoMember(3, Name = "hub_last_seen_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("hub_last_seen_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("hub_last_seen_at")]
		public string SerializedHubLastSeenAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.HubLastSeenAt);
			set => this.HubLastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		
		
		private DateTimeOffset? _LastComplianceEvaluationAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? LastComplianceEvaluationAt {
			get {
				return _LastComplianceEvaluationAtField;
			}
			set {
				_LastComplianceEvaluationAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "last_compliance_evaluation_at", value, true);
			}
		}
		
		[Alias("last_compliance_evaluation_at", IsNullable = true)]
		[ProtoMember(4, Name = "last_compliance_evaluation_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("last_compliance_evaluation_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("last_compliance_evaluation_at")]
		public string SerializedLastComplianceEvaluationAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.LastComplianceEvaluationAt);
			set => this.LastComplianceEvaluationAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		
		
		private DateTimeOffset? _NativeMdmLastSeenAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? NativeMdmLastSeenAt {
			get {
				return _NativeMdmLastSeenAtField;
			}
			set {
				_NativeMdmLastSeenAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "native_mdm_last_seen_at", value, true);
			}
		}
		
		[Alias("native_mdm_last_seen_at", IsNullable = true)]
		[ProtoMember(5, Name = "native_mdm_last_seen_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("native_mdm_last_seen_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("native_mdm_last_seen_at")]
		public string SerializedNativeMdmLastSeenAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.NativeMdmLastSeenAt);
			set => this.NativeMdmLastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		
		
		private DateTimeOffset? _ApplicationLastSeenAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? ApplicationLastSeenAt {
			get {
				return _ApplicationLastSeenAtField;
			}
			set {
				_ApplicationLastSeenAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "application_last_seen_at", value, true);
			}
		}
		
		[Alias("application_last_seen_at", IsNullable = true)]
		[ProtoMember(6, Name = "application_last_seen_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("application_last_seen_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("application_last_seen_at")]
		public string SerializedApplicationLastSeenAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.ApplicationLastSeenAt);
			set => this.ApplicationLastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		
		
		private DateTimeOffset? _BaselineLastSeenAtField;
		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? BaselineLastSeenAt {
			get {
				return _BaselineLastSeenAtField;
			}
			set {
				_BaselineLastSeenAtField = Validator.ValidateAndReturn<Activity, DateTimeOffset?>(this, "baseline_last_seen_at", value, true);
			}
		}
		
		[Alias("baseline_last_seen_at", IsNullable = true)]
		[ProtoMember(7, Name = "baseline_last_seen_at")]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("baseline_last_seen_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("baseline_last_seen_at")]
		public string SerializedBaselineLastSeenAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc(this.BaselineLastSeenAt);
			set => this.BaselineLastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
		}
		//-------------------- Unique keys (for dictionary lookups) --------------------
		/// <summary>Returns a representation of this instance's unique keys.</summary>
		private object GetUniqueKeys() => new
		{
			LastCheckinAt = LastCheckinAt,
			LastEntitlementEvaluationAt = LastEntitlementEvaluationAt,
			HubLastSeenAt = HubLastSeenAt,
			LastComplianceEvaluationAt = LastComplianceEvaluationAt,
			NativeMdmLastSeenAt = NativeMdmLastSeenAt,
			ApplicationLastSeenAt = ApplicationLastSeenAt,
			BaselineLastSeenAt = BaselineLastSeenAt

		};

		/// <summary>Sets this instance's unique keys with <paramref name="value"/>.</summary>
		private void SetUniqueKeys(dynamic value)
		{
			LastCheckinAt = value.LastCheckinAt;
			LastEntitlementEvaluationAt = value.LastEntitlementEvaluationAt;
			HubLastSeenAt = value.HubLastSeenAt;
			LastComplianceEvaluationAt = value.LastComplianceEvaluationAt;
			NativeMdmLastSeenAt = value.NativeMdmLastSeenAt;
			ApplicationLastSeenAt = value.ApplicationLastSeenAt;
			BaselineLastSeenAt = value.BaselineLastSeenAt;

		}
		

		/// <summary>The local error map for this instance.</summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		/// <inheritdoc/>
		public static bool operator ==(Activity? left, Activity? right) => Equals(left, right);
		/// <inheritdoc/>
		public static bool operator !=(Activity? left, Activity? right) => !Equals(left, right);
		/// <inheritdoc/>
		public bool Equals(Activity? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		/// <inheritdoc/>
		public override bool Equals(object? obj) => Equals(obj as Activity);
		/// <inheritdoc/>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		/// <inheritdoc/>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
	}
}
