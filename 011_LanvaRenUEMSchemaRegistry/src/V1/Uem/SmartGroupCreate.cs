#nullable enable
#pragma warning disable CS8618 // Non-nullable field is uninitialized

using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Represents a typed UemSmartGroupCreate event.
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.smart_group_create", SchemaUri = "avro://uem/smart_group_create")]
	[ProtoContract(Name = "UemSmartGroupCreate", Origin = "uem.smart_group_create.proto", UseProtoMembersOnly = true)]
	public sealed class SmartGroupCreate: IEquatable<SmartGroupCreate>, IEvent, ISmartGroupEvent, IValidatable, IValidatableInternal
	{

		private SmartGroup _SmartGroupField;
		private Int64 _SequenceNumberField;

		[Alias("smart_group", IsNullable = false), ProtoMember(1, Name = "smart_group"), Newtonsoft.Json.JsonProperty("smart_group"), System.Text.Json.Serialization.JsonPropertyName("smart_group")]
		public SmartGroup SmartGroup
		{
			get { return _SmartGroupField; }
			set { _SmartGroupField = Validator.ValidateAndReturn(this, "smart_group", value, false); }
		}

		[Alias("sequence_number", IsNullable = false), ProtoMember(2, Name = "sequence_number"), Newtonsoft.Json.JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public Int64 SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
		}

		IDictionary<String, Object> IValidatableInternal.ErrorMap { get; } = new Dictionary<String, Object>();

		public static bool operator ==(SmartGroupCreate left, SmartGroupCreate right) => Object.Equals(left, right);
		public static bool operator !=(SmartGroupCreate left, SmartGroupCreate right) => !Object.Equals(left, right);
		public bool Equals(SmartGroupCreate other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(Object obj) => Equals(obj as SmartGroupCreate);
		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
		IImmutableDictionary<String, Object> IValidatable.Validate(String groupName) => Validator.ConvertErrorMap(this, null, groupName);
		private Object GetUniqueKeys() => new { this.SmartGroup, SequenceNumber }; 
		private void SetUniqueKeys(dynamic value) { this.SmartGroup = value.SmartGroup; this.SequenceNumber = value.SequenceNumber; }
	}
}
