namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using global::Avro;
    using global::Avro.IO;
    using global::Avro.Specific;
    using global::Avro.Reflect;


    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemEventActionFullState", Origin = "uem.event_action_full_state.proto")]
    [Alias("uem.event_action_full_state", SchemaUri = "avro://uem/event_action_full_state")]
    public sealed class EventActionFullState:global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent,  global::System.IEquatable<EventActionFullState>, IEvent, IEventActionEvent, IValidatable, IValidatableInternal
	{ 
		public static bool operator ==(EventActionFullState left, EventActionFullState right)
		{
			return global::System.Object.Equals(left, right);
		}
	
		public static bool operator !=(EventActionFullState left, EventActionFullState right)
		{
			return (!global::System.Object.Equals(left, right));
		}
	
		public bool Equals(EventActionFullState other)
		{
			return !(ReferenceEquals(other, null)) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
	
		public override bool Equals(object obj)
		{
			return Equals(obj as EventActionFullState);
		}
	
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
	
		System.Guid _TenantUuidField;
		  
		///<summary>
	///The UUID of the tenant.
	///</summary>
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name="tenant_uuid", IsRequired=false)]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
			set
			{
				var convertedValue = ConvertLogicalType.FromSerializedUuid(value);
				TenantUuid = convertedValue != null ? (System.Guid)convertedValue : DefaultValue.For<System.Guid>();
			}
		}
		  
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public
		System.Guid TenantUuid
		{
			get { return _TenantUuidField; }
			set { _TenantUuidField = Validator.ValidateAndReturn<EventActionFullState, System.Guid>(this, "tenant_uuid", value, false); }
		}
		
		System.Guid _EventActionUuidField;
		  
		///<summary>
	///The UUID of the event action.
	///</summary>
		[Alias("event_action_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name="event_action_uuid", IsRequired=false)]
		[Newtonsoft.Json.JsonProperty("event_action_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("event_action_uuid")]
		public string SerializedEventActionUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(EventActionUuid) ?? DefaultValue.For<string>(); }
			set
			{
				var convertedValue = ConvertLogicalType.FromSerializedUuid(value);
				EventActionUuid = convertedValue != null ? (System.Guid)convertedValue : DefaultValue.For<System.Guid>();
			}
		}
		  
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public
		System.Guid EventActionUuid
		{
			get { return _EventActionUuidField; }
			set { _EventActionUuidField = Validator.ValidateAndReturn<EventActionFullState, System.Guid>(this, "event_action_uuid", value, false); }
		}
		  
		IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
		  
		///<summary>
	///The attributes of the event action.
	///</summary>
		[Alias("attributes", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name="attributes", IsRequired=false)]
		[Newtonsoft.Json.JsonProperty("attributes")]
		[System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
		{
			get { return _AttributesField; }
			set { _AttributesField = Validator.ValidateAndReturn<EventActionFullState, IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>>(this, "attributes", value, false); }
		}
		
		System.Int64 _SequenceNumberField;
		  
		///<summary>
	///The sequence number of the full state event.
	///</summary>
		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMember(4, Name="sequence_number", IsRequired=false)]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public System.Int64 SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn<EventActionFullState, System.Int64>(this, "sequence_number", value, false); }
		}
		
		System.Nullable<System.Guid> _CustomerUuidField;
		  
		///<summary>
	///The UUID of the customer.
	///</summary>
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoBuf.NullWrappedValue]
		[ProtoBuf.ProtoMember(5, Name="customer_uuid", IsRequired=false)]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
			set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}
		  
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public
		System.Nullable<System.Guid> CustomerUuid
		{
			get { return _CustomerUuidField; }
			set { _CustomerUuidField = Validator.ValidateAndReturn<EventActionFullState, System.Nullable<System.Guid>>(this, "customer_uuid", value, true); }
		}
			  		private object GetUniqueKeys()
		{
			return new
			{
				TenantUuid,  EventActionUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid};
		}
		
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap {
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		
		global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		private void SetUniqueKeys(dynamic value)
		#nullable disable
		{
			TenantUuid = value.TenantUuid;
			EventActionUuid = value.EventActionUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
		#nullable restore
	}
}
