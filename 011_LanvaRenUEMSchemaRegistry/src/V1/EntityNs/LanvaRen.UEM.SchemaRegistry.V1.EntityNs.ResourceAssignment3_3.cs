using Avro;
using Avro.File;
using Avro.Generic;
using Avro.Specific;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.CodeDom.Compiler;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Immutable;
using System.Linq;
using System.Collections.Generic;

namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("entity_ns.resource_assignment", SchemaUri = "avro://entity_ns/resource_assignment")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EntityResourceAssignment", Origin = "entity_ns.resource_assignment.proto")]
	public sealed class ResourceAssignment : IEquatable<ResourceAssignment>, ICommonEntity, IEntity, IValidatable, IValidatableInternal
	{
		private IList<System.Guid> _IncludedSmartGroupUuidsField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public IList<System.Guid> IncludedSmartGroupUuids
		{
			get
			{
				return this._IncludedSmartGroupUuidsField;
			}
			set
			{
				this._IncludedSmartGroupUuidsField = Validator.ValidateAndReturn(this, "included_smart_group_uuids", value, false);
			}
		}
		[Alias("included_smart_group_uuids", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "included_smart_group_uuids")]
		[Newtonsoft.Json.JsonProperty("included_smart_group_uuids")]
		[System.Text.Json.Serialization.JsonPropertyName("included_smart_group_uuids")]
		public IImmutableList<string> SerializedIncludedSmartGroupUuids
		{
			get
			{
				return this.IncludedSmartGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<System.String>()).ToImmutableList();
			}
			set
			{
				this.IncludedSmartGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
			}
		}
		private IList<System.Guid> _ExcludedSmartGroupUuidsField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public IList<System.Guid> ExcludedSmartGroupUuids
		{
			get
			{
				return this._ExcludedSmartGroupUuidsField;
			}
			set
			{
				this._ExcludedSmartGroupUuidsField = Validator.ValidateAndReturn(this, "excluded_smart_group_uuids", value, false);
			}
		}
		[Alias("excluded_smart_group_uuids", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "excluded_smart_group_uuids")]
		[Newtonsoft.Json.JsonProperty("excluded_smart_group_uuids")]
		[System.Text.Json.Serialization.JsonPropertyName("excluded_smart_group_uuids")]
		public IImmutableList<string> SerializedExcludedSmartGroupUuids
		{
			get
			{
				return this.ExcludedSmartGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<System.String>()).ToImmutableList();
			}
			set
			{
				this.ExcludedSmartGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
			}
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(ResourceAssignment left, ResourceAssignment right) => Equals(left, right);
		public static bool operator !=(ResourceAssignment left, ResourceAssignment right) => !Equals(left, right);
		public bool Equals(ResourceAssignment other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as ResourceAssignment);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		private object GetUniqueKeys() => new { IncludedSmartGroupUuids = CollectionKey.Of(IncludedSmartGroupUuids), ExcludedSmartGroupUuids = CollectionKey.Of(ExcludedSmartGroupUuids) };
		private void SetUniqueKeys(object value)
		{
			this.IncludedSmartGroupUuids = ((dynamic)value).IncludedSmartGroupUuids;
			this.ExcludedSmartGroupUuids = ((dynamic)value).ExcludedSmartGroupUuids;
		}
	}
}
