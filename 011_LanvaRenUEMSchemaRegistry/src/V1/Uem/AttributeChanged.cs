using Avro;
using Avro.Generic;
using Avro.Specific;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;
using System.Collections.Immutable;
using Dict = System.Collections.Generic.IDictionary<string, object>;
using System.CodeDom.Compiler;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{	
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = @"UemAttributeChanged", UseProtoMembersOnly = true, Origin = @"uem.event_log.proto")]
	public sealed class AttributeChanged: IEquatable<AttributeChanged>, IAudit, IEventLogAudit, IValidatable, IValidatableInternal
	{
		private string _AttributeNameField;
		[Alias(@"attribute_name", IsNullable = false)]
		[ProtoMember(1, Name = @"attribute_name")]
		[Newtonsoft.Json.JsonProperty(@"attribute_name")]
		[System.Text.Json.Serialization.JsonPropertyName(@"attribute_name")]
		public string AttributeName { get => _AttributeNameField; set => _AttributeNameField = Validator.ValidateAndReturn(this, "attribute_name", value, false); }

		private string _OldValueField;
		[Alias(@"old_value", IsNullable = false)]
		[ProtoMember(2, Name = @"old_value")]
		[Newtonsoft.Json.JsonProperty(@"old_value")]
		[System.Text.Json.Serialization.JsonPropertyName(@"old_value")]
		public string OldValue { get => _OldValueField; set => _OldValueField = Validator.ValidateAndReturn(this, "old_value", value, false); }
		private string _NewValueField;
		[Alias(@"new_value", IsNullable = false)]
		[ProtoMember(3, Name = @"new_value")]
		[Newtonsoft.Json.JsonProperty(@"new_value")]
		[System.Text.Json.Serialization.JsonPropertyName(@"new_value")]
		public string NewValue { get => _NewValueField; set => _NewValueField = Validator.ValidateAndReturn(this, "new_value", value, false); }

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(AttributeChanged left, AttributeChanged right) => Equals(left, right);
		public static bool operator !=(AttributeChanged left, AttributeChanged right) => !Equals(left, right);
		public bool Equals(AttributeChanged other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as AttributeChanged);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

		object GetUniqueKeys() => new { AttributeName, OldValue, NewValue };

		void SetUniqueKeys(dynamic value)
		{
			AttributeName = value.AttributeName;
			OldValue = value.OldValue;
			NewValue = value.NewValue;
		}

	}
}
