#pragma warning disable

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.CodeDom.Compiler;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using global::Microsoft.Extensions.DependencyInjection;
	using global::LanvaRen.UEM.Messaging;
	using IEvent = global::LanvaRen.UEM.SchemaRegistry.IEvent;

	#region Type Declaration

	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.organization_group_create", SchemaUri = "avro://uem/organization_group_create")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemOrganizationGroupCreate", Origin = "uem.organization_group_create.proto")]
	public sealed partial class OrganizationGroupCreate : IEquatable<OrganizationGroupCreate>, IEvent, IOrganizationGroupEvent
	{
		#region Field Declarations

		private OrganizationGroup _OrganizationGroupField;
		private long _SequenceNumberField;

		#endregion

		#region Property Declarations

		[Alias("organization_group", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "organization_group")]
		[Newtonsoft.Json.JsonProperty("organization_group")]
		[System.Text.Json.Serialization.JsonPropertyName("organization_group")]
		public OrganizationGroup OrganizationGroup
		{
			get => this._OrganizationGroupField;
			set => this._OrganizationGroupField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "organization_group", value, isNullable: false);
		}

		[Alias("sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "sequence_number")]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => this._SequenceNumberField;
			set => this._SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
		}
		#endregion

		#region Explicit Implementation

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
	}

	#endregion

	#region Type Extensions

	public sealed partial class OrganizationGroupCreate : IValidatable, IValidatableInternal
	{
		// Validatable

		public static bool operator ==(OrganizationGroupCreate left, OrganizationGroupCreate right) => Equals(left, right);

		public static bool operator !=(OrganizationGroupCreate left, OrganizationGroupCreate right) => !Equals(left, right);

		public bool Equals(OrganizationGroupCreate other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object obj) => this.Equals(obj as OrganizationGroupCreate);

		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

		private object GetUniqueKeys() => new
		{
			this.OrganizationGroup,
			this.SequenceNumber,
		};

		[SuppressMessage("Style", "IDE1006:Naming Styles")]
		private void SetUniqueKeys(dynamic value)
		{
			this.OrganizationGroup = value.OrganizationGroup;
			this.SequenceNumber = value.SequenceNumber;
		}
	}

	#endregion
}
