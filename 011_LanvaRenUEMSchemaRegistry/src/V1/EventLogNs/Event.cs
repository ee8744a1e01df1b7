using System;
using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using LanvaRen.UEM.Messaging;
using ProtoBuf;
using Microsoft.CSharp.RuntimeBinder;

namespace LanvaRen.UEM.SchemaRegistry.V1.EventLogNs
{
	[Alias("event_log_ns.event", SchemaUri = "avro://event_log_ns/event")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "EventLogEvent", Origin = "event_log_ns.event.proto")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class Event : IEquatable<Event>, IAudit, IEventLogAudit, IValidatable, IValidatableInternal
	{
		SupportedEventSeverity _SeverityField;
		SupportedModuleType _ModuleField;
		SupportedEventCategoryGroup _CategoryGroupField;
		SupportedEventGroupType _GroupTypeField;
		SupportedDeviceEventSourceType _DirectionField;
		SupportedEventAction _ActionField;
		string _SubActionField;
		string _EventNotesField;

		/// <summary>
		/// Gets or sets the severity.
		/// </summary>
		/// <value>
		/// The severity.
		/// </value>
		[Alias("severity", IsNullable = false)]
		[ProtoMember(1, Name = "severity")]
		[JsonProperty("severity")]
		[JsonPropertyName("severity")]
		public SupportedEventSeverity Severity { 
			get { return this._SeverityField; }
			set { this._SeverityField = Validator.ValidateAndReturn<Event, SupportedEventSeverity>(this, "severity", value, false); }
		}

		/// <summary>
		/// Gets or sets the module.
		/// </summary>
		/// <value>
		/// The module.
		/// </value>
		[Alias("module", IsNullable = false)]
		[ProtoMember(2, Name = "module")]
		[JsonProperty("module")]
		[JsonPropertyName("module")]
		public SupportedModuleType Module { 
			get { return this._ModuleField; }
			set { this._ModuleField = Validator.ValidateAndReturn<Event, SupportedModuleType>(this, "module", value, false); }
		}

		/// <summary>
		/// Gets or sets the categorygroup.
		/// </summary>
		/// <value>
		/// The categorygroup.
		/// </value>
		[Alias("category_group", IsNullable = false)]
		[ProtoMember(3, Name = "category_group")]
		[JsonProperty("category_group")]
		[JsonPropertyName("category_group")]
		public SupportedEventCategoryGroup CategoryGroup { 
			get { return this._CategoryGroupField; }
			set { this._CategoryGroupField = Validator.ValidateAndReturn<Event, SupportedEventCategoryGroup>(this, "category_group", value, false); }
		}

		/// <summary>
		/// Gets or sets the grouptype.
		/// </summary>
		/// <value>
		/// The grouptype.
		/// </value>
		[Alias("group_type", IsNullable = false)]
		[ProtoMember(4, Name = "group_type")]
		[JsonProperty("group_type")]
		[JsonPropertyName("group_type")]
		public SupportedEventGroupType GroupType { 
			get { return this._GroupTypeField; }
			set { this._GroupTypeField = Validator.ValidateAndReturn<Event, SupportedEventGroupType>(this, "group_type", value, false); }
		}

		/// <summary>
		/// Gets or sets the direction.
		/// </summary>
		/// <value>
		/// The direction.
		/// </value>
		[Alias("direction", IsNullable = false)]
		[ProtoMember(5, Name = "direction")]
		[JsonProperty("direction")]
		[JsonPropertyName("direction")]
		public SupportedDeviceEventSourceType Direction { 
			get { return this._DirectionField; }
			set { this._DirectionField = Validator.ValidateAndReturn<Event, SupportedDeviceEventSourceType>(this, "direction", value, false); }
		}

		/// <summary>
		/// Gets or sets the action.
		/// </summary>
		/// <value>
		/// The action.
		/// </value>
		[Alias("action", IsNullable = false)]
		[ProtoMember(6, Name = "action")]
		[JsonProperty("action")]
		[JsonPropertyName("action")]
		public SupportedEventAction Action { 
			get { return this._ActionField; }
			set { this._ActionField = Validator.ValidateAndReturn<Event, SupportedEventAction>(this, "action", value, false); }
		}

		/// <summary>
		/// Gets or sets the subaction.
		/// </summary>
		/// <value>
		/// The subaction.
		/// </value>
		[Alias("sub_action", IsNullable = false)]
		[ProtoMember(7, Name = "sub_action")]
		[JsonProperty("sub_action")]
		[JsonPropertyName("sub_action")]
		public string SubAction { 
			get { return this._SubActionField; }
			set { this._SubActionField = Validator.ValidateAndReturn<Event, string>(this, "sub_action", value, false); }
		}

		/// <summary>
		/// Gets or sets the eventnotes.
		/// </summary>
		/// <value>
		/// The eventnotes.
		/// </value>
		[Alias("event_notes", IsNullable = true)]
		[ProtoMember(8, Name = "event_notes")]
		[NullWrappedValue]
		[JsonProperty("event_notes")]
		[JsonPropertyName("event_notes")]
		public string EventNotes { 
			get { return this._EventNotesField; }
			set { this._EventNotesField = Validator.ValidateAndReturn<Event, string>(this, "event_notes", value, true); }
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// Publicly indicates equality by comparing all fields of the type.
		/// </summary>
		/// <param name="left">left value.</param> 
		/// <param name="right">right value.</param> 
		public static bool operator == (Event left, Event right) { return Object.Equals(left, right); }

		/// <summary>
		/// Publicly indicates unequality by comparing all fields of the type.
		/// </summary>
		/// <param name="left">left value.</param> 
		/// <param name="right">right value.</param> 
		public static bool operator != (Event left, Event right) { return !Object.Equals(left, right); }

		/// <summary>
		/// Publicly indicates equality by comparing all fields of the type.
		/// </summary>
		/// <param name="other">Object to compare this instance to.</param> 
		public bool Equals(Event other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		/// <summary>
		/// Returns a flag indicating whether this instance is equal to the specified object.
		/// </summary>
		/// <param name="obj">Object to compare this instance to.</param> 
		public override bool Equals(object obj)
		{
			return Equals(obj as Event);
		}

		/// <summary>
		/// Runs schema validation against the object instance and returns all validation errors as an immutable map. Each key will be a property name and each value will either be a string or a nested ImmutableDictionary of strings.
		/// </summary>
		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<Event>(this, null, groupName);
		}

		object GetUniqueKeys() { return new { Severity, Module, CategoryGroup, GroupType, Direction, Action, SubAction, EventNotes }; }

		void SetUniqueKeys(dynamic value) {
			Severity = value.Severity;
			Module = value.Module;
			CategoryGroup = value.CategoryGroup;
			GroupType = value.GroupType;
			Direction = value.Direction;
			Action = value.Action;
			SubAction = value.SubAction;
			EventNotes = value.EventNotes;
		}

	}
}
