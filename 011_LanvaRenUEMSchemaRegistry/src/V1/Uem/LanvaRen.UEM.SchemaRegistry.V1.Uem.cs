namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using LanvaRen.UEM.Messaging;
	using global::Avro;
	/// <summary>
	/// <para>Is used to add a new Event Action on the device or groups (based on TargetId).
	/// This protocol is scalable.
	/// Data chunking might not be present as part of this protocol.</para>
	/// </summary>
	[Alias("uem.event_action_create", SchemaUri = "avro://uem/event_action_create")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(Name = "UemEventActionCreate", Origin = "uem.event_action_create.proto", UseProtoMembersOnly = true)]
	public sealed class EventActionCreate : global::System.IEquatable<EventActionCreate>, global::LanvaRen.UEM.SchemaRegistry.IEvent, IEventActionEvent, IValidatable, IValidatableInternal
	{
		#region Backing fields and fixed schema
		private EventAction _EventActionField = default!;

		private long _SequenceNumberField = default!;
		#endregion

		#region Properties
		/// <summary>
		///  complex event action data will be serialized, wrapped into a byte array
		/// cannot be null must minimum have an empty array
		/// </summary>
		[Alias("event_action", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "event_action")]
		[global::Newtonsoft.Json.JsonProperty("event_action")]
		[global::System.Text.Json.Serialization.JsonPropertyName("event_action")]
		public EventAction EventAction
		{
			get => _EventActionField;
			set => _EventActionField = Validator.ValidateAndReturn(this, "event_action", value, false);
		}

		/// <summary>
		///  message sequence number for ordering
		/// should be an increasing number –&gt; and  based on the pattern below:
		/// UTC_in_seconds:NN where nn is the number of the message of the second
		/// example: 1634725531:01 -&gt; first event of the second
		/// </summary>
		[Alias("sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}

		#endregion
		#region Equality
		/// <inheritdoc/>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		///  Compares <monospace>left</monospace> and <monospace>right</monospace> for equality.
		/// </summary>
		/// <param name="left">The left event to compare.</param>
		/// <param name="right">The right event to compare.</param>
		/// <returns>Whether the left and right sides are equal.</returns>
		public static bool operator ==(EventActionCreate left, EventActionCreate right) => Equals(left!, right!);

		/// <summary>
		///  Compares <monospace>left</monospace> and <monospace>right</monospace> for non-equality.
		/// </summary>
		/// <param name="left">The left event to compare.</param>
		/// <param name="right">The right event to compare.</param>
		/// <returns>
		/// Whether the left and right sides are not equal.
		/// </returns>
		public static bool operator !=(EventActionCreate left, EventActionCreate right) => !Equals(left!, right!);

		/// <inheritdoc/>
		public bool Equals(EventActionCreate? other) =>
			other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		/// <inheritdoc/>
		public override bool Equals(object? obj) => Equals(obj as EventActionCreate);

		/// <inheritdoc/>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		#endregion
		#region IValidatable
		/// <summary>
		///  Explicit implementation of the validate method so that classes can't escape from
		///	validation by using <code>myEvent.Validate()</code> if they expose access to a more
		///	specific type before validation.  Instead, if access to the interface method is desired,
		///	they'll need to do something like <code>((IValidatable)myEvent).Validate()</code>.
		/// </summary>
		/// <param name="groupName">Name of the group to validate or <code>null</code> for all.</param>
		/// <returns>
		/// Map of validation results where keys are fully qualified names of the failing object
		///	values and the values are the respective messages.
		/// </returns>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
			Validator.ConvertErrorMap(this, null, groupName);
		#endregion
		#region Private methods
		private object GetUniqueKeys() => new { EventAction, SequenceNumber };

		private void SetUniqueKeys(object value)
		{
			EventAction = ((dynamic)value).EventAction;
			SequenceNumber = ((dynamic)value).SequenceNumber;
		}
		#endregion
	}
}
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using LanvaRen.UEM.Messaging;
	using global::Avro;
	/// <summary>
	/// <para>Delete event Action from the sender in back-end</para>
	/// </summary>
	[Alias("uem.event_action_delete", SchemaUri = "avro://uem/event_action_delete")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(Name = "UemEventActionDelete", Origin = "uem.event_action_delete.proto", UseProtoMembersOnly = true)]
	public sealed class EventActionDelete : global::System.IEquatable<EventActionDelete>, global::LanvaRen.UEM.SchemaRegistry.IEvent, IEventActionEvent, IValidatable, IValidatableInternal
	{
		#region Backing fields and fixed schema
		private global::System.Guid _TenantUuidField = default!;

		private global::System.Guid _EventActionUuidField = default!;

		private long _SequenceNumberField = default!;

		private Nullable<global::System.Guid> _CustomerUuidField;
		#endregion

		#region Properties
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}

		// Serialized field for TenantUuid
		[Alias("tenant_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid EventActionUuid
		{
			get => _EventActionUuidField;
			set => _EventActionUuidField = Validator.ValidateAndReturn(this, "event_action_uuid", value, false);
		}

		// Serialized field for EventActionUuid
		[Alias("event_action_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "event_action_uuid")]
		[global::Newtonsoft.Json.JsonProperty("event_action_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("event_action_uuid")]
		public string SerializedEventActionUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(EventActionUuid) ?? DefaultValue.For<string>();
			set => EventActionUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		/// <summary>
		///  message sequence number for ordering
		/// should be an increasing number –&gt; and  based on the pattern below:
		/// UTC_in_seconds:NN where nn is the number of the message of the second
		/// example: 1634725531:01 -&gt; first event of the second
		/// </summary>
		[Alias("sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(3, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}

		/// <summary>
		///  Customer
		/// MUST BE OPTIONAL and NULLABLE
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Nullable<global::System.Guid> CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}

		// Serialized field for CustomerUuid
		[Alias("customer_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? default(Nullable<global::System.Guid>);
		}

		#endregion
		#region Equality
		/// <inheritdoc/>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		///  Compares <monospace>left</monospace> and <monospace>right</monospace> for equality.
		/// </summary>
		/// <param name="left">The left event to compare.</param>
		/// <param name="right">The right event to compare.</param>
		/// <returns>Whether the left and right sides are equal.</returns>
		public static bool operator ==(EventActionDelete left, EventActionDelete right) => Equals(left!, right!);

		/// <summary>
		///  Compares <monospace>left</monospace> and <monospace>right</monospace> for non-equality.
		/// </summary>
		/// <param name="left">The left event to compare.</param>
		/// <param name="right">The right event to compare.</param>
		/// <returns>
		/// Whether the left and right sides are not equal.
		/// </returns>
		public static bool operator !=(EventActionDelete left, EventActionDelete right) => !Equals(left!, right!);

		/// <inheritdoc/>
		public bool Equals(EventActionDelete? other) =>
			other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		/// <inheritdoc/>
		public override bool Equals(object? obj) => Equals(obj as EventActionDelete);

		/// <inheritdoc/>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		#endregion
		#region IValidatable
		/// <summary>
		///  Explicit implementation of the validate method so that classes can't escape from
		///	validation by using <code>myEvent.Validate()</code> if they expose access to a more
		///	specific type before validation.  Instead, if access to the interface method is desired,
		///	they'll need to do something like <code>((IValidatable)myEvent).Validate()</code>.
		/// </summary>
		/// <param name="groupName">Name of the group to validate or <code>null</code> for all.</param>
		/// <returns>
		/// Map of validation results where keys are fully qualified names of the failing object
		///	values and the values are the respective messages.
		/// </returns>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
			Validator.ConvertErrorMap(this, null, groupName);
		#endregion
		#region Private methods
		private object GetUniqueKeys() => new { TenantUuid, EventActionUuid, SequenceNumber, CustomerUuid };

		private void SetUniqueKeys(object value)
		{
			TenantUuid = ((dynamic)value).TenantUuid;
			EventActionUuid = ((dynamic)value).EventActionUuid;
			SequenceNumber = ((dynamic)value).SequenceNumber;
			CustomerUuid = ((dynamic)value).CustomerUuid;
		}
		#endregion
	}
}
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using LanvaRen.UEM.Messaging;
	using global::Avro;
	/// <summary>
	/// <para>Event Action Statistics for DSP</para>
	/// </summary>
	[Alias("uem.event_action_statistics", SchemaUri = "avro://uem/event_action_statistics")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(Name = "UemEventActionStatistics", Origin = "uem.event_action_statistics.proto", UseProtoMembersOnly = true)]
	public sealed class EventActionStatistics : global::System.IEquatable<EventActionStatistics>, global::LanvaRen.UEM.SchemaRegistry.IEvent, IEventActionEvent, IValidatable, IValidatableInternal
	{
		#region Backing fields and fixed schema
		private global::System.Guid _TenantUuidField = default!;

		private global::System.Guid _CustomerUuidField = default!;

		private int _CountField = default!;
		#endregion

		#region Properties
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}

		// Serialized field for TenantUuid
		[Alias("tenant_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
		}

		// Serialized field for CustomerUuid
		[Alias("customer_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "customer_uuid")]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}

		[Alias("count", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(3, Name = "count")]
		[global::Newtonsoft.Json.JsonProperty("count")]
		[global::System.Text.Json.Serialization.JsonPropertyName("count")]
		public int Count
		{
			get => _CountField;
			set => _CountField = Validator.ValidateAndReturn(this, "count", value, false);
		}

		#endregion
		#region Equality
		/// <inheritdoc/>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		///  Compares <monospace>left</monospace> and <monospace>right</monospace> for equality.
		/// </summary>
		/// <param name="left">The left event to compare.</param>
		/// <param name="right">The right event to compare.</param>
		/// <returns>Whether the left and right sides are equal.</returns>
		public static bool operator ==(EventActionStatistics left, EventActionStatistics right) => Equals(left!, right!);

		/// <summary>
		///  Compares <monospace>left</monospace> and <monospace>right</monospace> for non-equality.
		/// </summary>
		/// <param name="left">The left event to compare.</param>
		/// <param name="right">The right event to compare.</param>
		/// <returns>
		/// Whether the left and right sides are not equal.
		/// </returns>
		public static bool operator !=(EventActionStatistics left, EventActionStatistics right) => !Equals(left!, right!);

		/// <inheritdoc/>
		public bool Equals(EventActionStatistics? other) =>
			other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		/// <inheritdoc/>
		public override bool Equals(object? obj) => Equals(obj as EventActionStatistics);

		/// <inheritdoc/>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		#endregion
		#region IValidatable
		/// <summary>
		///  Explicit implementation of the validate method so that classes can't escape from
		///	validation by using <code>myEvent.Validate()</code> if they expose access to a more
		///	specific type before validation.  Instead, if access to the interface method is desired,
		///	they'll need to do something like <code>((IValidatable)myEvent).Validate()</code>.
		/// </summary>
		/// <param name="groupName">Name of the group to validate or <code>null</code> for all.</param>
		/// <returns>
		/// Map of validation results where keys are fully qualified names of the failing object
		///	values and the values are the respective messages.
		/// </returns>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
			Validator.ConvertErrorMap(this, null, groupName);
		#endregion
		#region Private methods
		private object GetUniqueKeys() => new { TenantUuid, CustomerUuid, Count };

		private void SetUniqueKeys(object value)
		{
			TenantUuid = ((dynamic)value).TenantUuid;
			CustomerUuid = ((dynamic)value).CustomerUuid;
			Count = ((dynamic)value).Count;
		}
		#endregion
	}
}
