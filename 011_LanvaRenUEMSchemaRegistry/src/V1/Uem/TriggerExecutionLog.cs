/*
 * Holds one record of a rule evaluation against an entity, as a set of fields that are written
 * only through property setters. Every setter passes the new value to Validator.ValidateAndReturn
 * with the schema field name and a flag that matches the IsNullable setting in the property's
 * Alias attribute. Guid and DateTimeOffset values appear twice. The typed property is hidden from
 * JSON, and a Serialized string twin carries the JSON name and the protobuf member number,
 * converting through ConvertLogicalType on each read and write. Equality, hashing and ordering use
 * only RuleUuid, EventUuid and EntityId. Validate hands the instance to Validator.ConvertErrorMap,
 * and the per-instance ErrorMap is the state kept alongside the fields.
 */
#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Text.Json.Serialization;
	using global::Avro;
	using global::Avro.Generic;
	using global::Avro.Specific;
	using LanvaRen.UEM.Messaging;
	
	/// <summary>
	///		Generated based on schema
	///		
	///		schemaId: uem.trigger_execution_log
	///		schemaUri: avro://uem/trigger_execution_log
	///	</summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.trigger_execution_log", SchemaUri = "avro://uem/trigger_execution_log")]
	[global::ProtoBuf.ProtoContractAttribute(Name = @"UemTriggerExecutionLog", UseProtoMembersOnly = true, Origin = @"uem.trigger_execution_log.proto")]
	public sealed class TriggerExecutionLog : global::System.IComparable<TriggerExecutionLog>, global::System.IEquatable<TriggerExecutionLog>, global::LanvaRen.UEM.SchemaRegistry.IEvent, global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.ITriggerEvent, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
	{
		#region Private Fields
	
		/// <summary>
		/// Tenant is not among the unique keys, so two logs that differ only in tenant count as
		/// equal and sort as equal.
		/// </summary>
		private global::System.Guid _TenantUuidField;
	
		private global::System.Guid _RuleUuidField;
	
		private global::System.String _RuleNameField;
	
		private global::System.String _TriggerTypeField;
	
		private global::System.String _IntegrationEntityField;
	
		private global::System.Guid _EventUuidField;
	
		private global::System.String _EntityTypeField;
	
		private global::System.String _EntityIdField;
	
		private global::System.Boolean _RuleSatisfiedField;
	
		private global::System.String _TrackingActionField;
	
		private global::System.String _DispatchOutcomeField;
	
		private global::System.Nullable<System.Guid> _EvaluationContextIdField;
	
		private global::System.Nullable<System.Guid> _WorkflowDefinitionIdField;
	
		private global::System.Collections.Generic.IList<System.String> _ParticipatingEntitiesField;
	
		private global::System.Collections.Generic.IDictionary<string, string> _AttributeValuesField;
	
		private global::System.String _FailureReasonField;
	
		private global::System.DateTimeOffset _EvaluatedAtField;
	
		#endregion
		
		#region Public Typed Properties
		/// <summary>
		/// Both JSON serializers and protobuf skip this typed Guid. The wire value goes through
		/// SerializedTenantUuid, which carries the tenant_uuid name and protobuf field 1.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
		[global::Newtonsoft.Json.JsonIgnore()]
		public global::System.Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}
			set
			{
				this._TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(1, Name = @"tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				// The tenant field is not nullable. When ToSerializedUuid yields null, the getter
				// returns whatever DefaultValue.For<string>() supplies instead of passing the null
				// on.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.String>();
			}
			set
			{
				// The incoming string is first turned into a nullable Guid, so a value that
				// FromSerializedUuid cannot map to a Guid shows up here as null.
				global::System.Guid? nullableValue = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
				// A null conversion falls back to DefaultValue.For<Guid>(). The result is then
				// assigned through the typed TenantUuid setter, so validation still runs on the
				// Guid form.
				TenantUuid = nullableValue ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
			}
		}
		/// <summary>
		/// RuleUuid is the first key that CompareTo checks, and it is one of the three values
		/// behind Equals and GetHashCode.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
		[global::Newtonsoft.Json.JsonIgnore()]
		public global::System.Guid RuleUuid
		{
			get
			{
				return this._RuleUuidField;
			}
			set
			{
				this._RuleUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "rule_uuid", value, false);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("rule_uuid")]
		[global::Newtonsoft.Json.JsonProperty("rule_uuid")]
		[Alias("rule_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(2, Name = @"rule_uuid")]
		public string SerializedRuleUuid
		{
			get
			{
				// Same fallback as the tenant getter: a null conversion result is replaced by the
				// string default, because rule_uuid is declared non-nullable.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(RuleUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.String>();
			}
			set
			{
				global::System.Guid? nullableValue = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
				// Deserializing rule_uuid replaces a unique key. If the instance already sits in a
				// hashed collection, its hash code changes.
				RuleUuid = nullableValue ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
			}
		}

		/// <summary>
		/// On the nullable string fields, IsNullable = true goes with a true last argument to
		/// ValidateAndReturn and with NullWrappedValue for protobuf.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("rule_name")]
		[global::Newtonsoft.Json.JsonProperty("rule_name")]
		[Alias("rule_name", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(3, Name = @"rule_name")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String RuleName
		{
			get
			{
				return this._RuleNameField;
			}
			set
			{
				this._RuleNameField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "rule_name", value, true);
			}
		}

		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("trigger_type")]
		[global::Newtonsoft.Json.JsonProperty("trigger_type")]
		[Alias("trigger_type", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(4, Name = @"trigger_type")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String TriggerType
		{
			get
			{
				return this._TriggerTypeField;
			}
			set
			{
				this._TriggerTypeField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "trigger_type", value, true);
			}
		}

		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("integration_entity")]
		[global::Newtonsoft.Json.JsonProperty("integration_entity")]
		[Alias("integration_entity", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(5, Name = @"integration_entity")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String IntegrationEntity
		{
			get
			{
				return this._IntegrationEntityField;
			}
			set
			{
				this._IntegrationEntityField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "integration_entity", value, true);
			}
		}
		/// <summary>
		/// EventUuid is the second ordering key. CompareTo reaches it only when both RuleUuid
		/// values are equal.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
		[global::Newtonsoft.Json.JsonIgnore()]
		public global::System.Guid EventUuid
		{
			get
			{
				return this._EventUuidField;
			}
			set
			{
				this._EventUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "event_uuid", value, false);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("event_uuid")]
		[global::Newtonsoft.Json.JsonProperty("event_uuid")]
		[Alias("event_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(6, Name = @"event_uuid")]
		public string SerializedEventUuid
		{
			get
			{
				// Same non-nullable fallback to DefaultValue.For<string>() as the other required
				// Guid fields.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(EventUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.String>();
			}
			set
			{
				global::System.Guid? nullableValue = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
				EventUuid = nullableValue ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
			}
		}

		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("entity_type")]
		[global::Newtonsoft.Json.JsonProperty("entity_type")]
		[Alias("entity_type", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(7, Name = @"entity_type")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String EntityType
		{
			get
			{
				return this._EntityTypeField;
			}
			set
			{
				this._EntityTypeField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "entity_type", value, true);
			}
		}

		/// <summary>
		/// EntityId is a required string (IsNullable = false) and the last unique key. It is
		/// compared as text in CompareTo and as a member of the anonymous key object in Equals.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("entity_id")]
		[global::Newtonsoft.Json.JsonProperty("entity_id")]
		[Alias("entity_id", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(8, Name = @"entity_id")]
		public System.String EntityId
		{
			get
			{
				return this._EntityIdField;
			}
			set
			{
				this._EntityIdField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "entity_id", value, false);
			}
		}

		/// <summary>
		/// A non-nullable value-type flag. It is not part of identity, so logs that differ only in
		/// this flag are equal under Equals.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("rule_satisfied")]
		[global::Newtonsoft.Json.JsonProperty("rule_satisfied")]
		[Alias("rule_satisfied", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(9, Name = @"rule_satisfied")]
		public System.Boolean RuleSatisfied
		{
			get
			{
				return this._RuleSatisfiedField;
			}
			set
			{
				this._RuleSatisfiedField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "rule_satisfied", value, false);
			}
		}

		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tracking_action")]
		[global::Newtonsoft.Json.JsonProperty("tracking_action")]
		[Alias("tracking_action", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(10, Name = @"tracking_action")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String TrackingAction
		{
			get
			{
				return this._TrackingActionField;
			}
			set
			{
				this._TrackingActionField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tracking_action", value, true);
			}
		}

		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("dispatch_outcome")]
		[global::Newtonsoft.Json.JsonProperty("dispatch_outcome")]
		[Alias("dispatch_outcome", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(11, Name = @"dispatch_outcome")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String DispatchOutcome
		{
			get
			{
				return this._DispatchOutcomeField;
			}
			set
			{
				this._DispatchOutcomeField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "dispatch_outcome", value, true);
			}
		}
		/// <summary>
		/// An optional Guid. Unlike TenantUuid, this property passes true to ValidateAndReturn, so
		/// null is allowed.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
		[global::Newtonsoft.Json.JsonIgnore()]
		public global::System.Nullable<System.Guid> EvaluationContextId
		{
			get
			{
				return this._EvaluationContextIdField;
			}
			set
			{
				this._EvaluationContextIdField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "evaluation_context_id", value, true);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("evaluation_context_id")]
		[global::Newtonsoft.Json.JsonProperty("evaluation_context_id")]
		[Alias("evaluation_context_id", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(12, Name = @"evaluation_context_id")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public string SerializedEvaluationContextId
		{
			get
			{
				// No default is substituted here. A null EvaluationContextId stays null on the
				// wire, which differs from the required Guid getters.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(EvaluationContextId);
			}
			set
			{
				// Whatever FromSerializedUuid returns, null included, is stored as is through the
				// typed setter. There is no fallback to DefaultValue.
				EvaluationContextId = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
		[global::Newtonsoft.Json.JsonIgnore()]
		public global::System.Nullable<System.Guid> WorkflowDefinitionId
		{
			get
			{
				return this._WorkflowDefinitionIdField;
			}
			set
			{
				this._WorkflowDefinitionIdField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "workflow_definition_id", value, true);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("workflow_definition_id")]
		[global::Newtonsoft.Json.JsonProperty("workflow_definition_id")]
		[Alias("workflow_definition_id", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(13, Name = @"workflow_definition_id")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public string SerializedWorkflowDefinitionId
		{
			get
			{
				// Same pass-through of null as SerializedEvaluationContextId. An empty optional
				// Guid produces whatever ToSerializedUuid returns for null.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(WorkflowDefinitionId);
			}
			set
			{
				WorkflowDefinitionId = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
			}
		}

		/// <summary>
		/// The collection properties are nullable but carry no NullWrappedValue attribute, unlike
		/// the nullable string fields. The setter stores the reference it is handed.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("participating_entities")]
		[global::Newtonsoft.Json.JsonProperty("participating_entities")]
		[Alias("participating_entities", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(14, Name = @"participating_entities")]
		public System.Collections.Generic.IList<System.String> ParticipatingEntities
		{
			get
			{
				return this._ParticipatingEntitiesField;
			}
			set
			{
				this._ParticipatingEntitiesField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "participating_entities", value, true);
			}
		}

		/// <summary>
		/// String-to-string map, nullable. The value is held as an IDictionary reference, and it
		/// does not take part in equality or ordering.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("attribute_values")]
		[global::Newtonsoft.Json.JsonProperty("attribute_values")]
		[Alias("attribute_values", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(15, Name = @"attribute_values")]
		public System.Collections.Generic.IDictionary<string, string> AttributeValues
		{
			get
			{
				return this._AttributeValuesField;
			}
			set
			{
				this._AttributeValuesField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "attribute_values", value, true);
			}
		}

		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("failure_reason")]
		[global::Newtonsoft.Json.JsonProperty("failure_reason")]
		[Alias("failure_reason", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(16, Name = @"failure_reason")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public System.String FailureReason
		{
			get
			{
				return this._FailureReasonField;
			}
			set
			{
				this._FailureReasonField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "failure_reason", value, true);
			}
		}
		/// <summary>
		/// The timestamp is kept as DateTimeOffset and serialized only through
		/// SerializedEvaluatedAt as a string, using the ISO-8601 UTC converters.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
		[global::Newtonsoft.Json.JsonIgnore()]
		public global::System.DateTimeOffset EvaluatedAt
		{
			get
			{
				return this._EvaluatedAtField;
			}
			set
			{
				this._EvaluatedAtField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "evaluated_at", value, false);
			}
		}
		
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("evaluated_at")]
		[global::Newtonsoft.Json.JsonProperty("evaluated_at")]
		[Alias("evaluated_at", IsNullable = false)]
		[global::ProtoBuf.ProtoMemberAttribute(17, Name = @"evaluated_at")]
		public string SerializedEvaluatedAt
		{
			get
			{
				// As with the required Guids, a null conversion result becomes the string default,
				// because evaluated_at is non-nullable.
				return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(EvaluatedAt) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.String>();
			}
			set
			{
				// Parsing gives a nullable DateTimeOffset, so input that FromSerializedIso8601Utc
				// does not accept arrives here as null.
				global::System.DateTimeOffset? nullableValue = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
				// A null parse result falls back to DefaultValue.For<DateTimeOffset>(), and the
				// value is then assigned through the validating EvaluatedAt setter.
				EvaluatedAt = nullableValue ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.DateTimeOffset>();
			}
		}

		#endregion

		#region Private Error Maps

		/// <summary>
		/// Created empty with each instance and reachable only by casting to IValidatableInternal,
		/// so the public surface does not expose it.
		/// </summary>
		System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		#endregion

		#region Comparison

		/// <summary>
		/// object.Equals(left, right) returns true when both sides are null and false when only one
		/// is. Otherwise it calls the overridden Equals, so == compares unique keys, not
		/// references.
		/// </summary>
		public static bool operator==(TriggerExecutionLog left, TriggerExecutionLog right) { return object.Equals(left, right); }

		public static bool operator!=(TriggerExecutionLog left, TriggerExecutionLog right) { return !object.Equals(left, right); }

		/// <summary>
		/// Compares the current object with another instance based on unique keys.
		/// </summary>
		/// <param name="other">An object to compare with this instance.</param>
		/// <returns>A value that indicates the relative order of the objects being compared.</returns>
		public int CompareTo(TriggerExecutionLog other)
		{
			// A null argument makes this instance sort after it, because the method returns 1.
			if (other == null)
			{
				return 1;
			}
			int compare = 0;
			// Keys are compared in a fixed order, and the first non-zero result wins. For example,
			// two logs with the same RuleUuid but different EventUuid are ordered by EventUuid
			// alone.
			compare = this.RuleUuid.CompareTo(other.RuleUuid);
			if (compare != 0)
			{
				return compare;
			}
			compare = this.EventUuid.CompareTo(other.EventUuid);
			if (compare != 0)
			{
				return compare;
			}
			// String.CompareTo uses a culture-sensitive comparison, while Equals compares EntityId
			// through the anonymous key object.
			compare = this.EntityId.CompareTo(other.EntityId);
			if (compare != 0)
			{
				return compare;
			}
			// Zero only when all three keys compare equal. Every other field is ignored for
			// ordering.
			return 0;
		}

		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance using unique keys.
		/// </summary>
		/// <param name="other">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public bool Equals(TriggerExecutionLog other)
		{
			// The anonymous key objects compare member by member. Two logs with equal RuleUuid,
			// EventUuid and EntityId are equal even if FailureReason or RuleSatisfied differ.
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance using unique keys.
		/// </summary>
		/// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			// The as cast yields null for any other type, and the typed Equals then returns false.
			return this.Equals(obj as TriggerExecutionLog);
		}

		/// <summary>
		/// Returns a hash code for this instance using unique keys.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
		/// </returns>
		public override int GetHashCode()
		{
			// The hash comes from the same anonymous key object that Equals uses, so equal
			// instances hash alike. The key setters are public, so changing a key changes the
			// hash.
			return this.GetUniqueKeys().GetHashCode();
		}
		
		/// <summary>
		/// Returns the unique keys of the object.
		/// </summary>
		/// <returns>An anonymous type with the unique properties.</returns>
		private object GetUniqueKeys()
		{
			// These three properties are the identity of a log, in the same order that CompareTo
			// checks them.
			return new { this.RuleUuid, this.EventUuid, this.EntityId };
		}
		
		/// <summary>
		/// Sets the unique keys of the object.
		/// </summary>
		/// <param name="value">An anonymous type with unique properties.</param>
		private void SetUniqueKeys(dynamic value)
		{
			// Members are resolved at runtime from the dynamic argument, which must expose
			// RuleUuid, EventUuid and EntityId. Each assignment goes through the validating public
			// setter.
			this.RuleUuid = value.RuleUuid;
			this.EventUuid = value.EventUuid;
			this.EntityId = value.EntityId;
		}

		#endregion

		#region Validation
		
		/// <summary>
		/// Validates this instance.
		/// </summary>
		/// <param name="groupName">Name of the validation group.</param>
		/// <returns>Invalid properties.</returns>
		global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
		{
			// Passes this instance, null for the second argument, and the caller's group name. The
			// invalid properties come back as an immutable dictionary.
			return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<TriggerExecutionLog>(this, null, groupName);
		}

		#endregion
	}
}
#pragma warning restore 1591
