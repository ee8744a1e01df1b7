namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.baseline_create", SchemaUri = "avro://uem/baseline_create")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemBaselineCreate", Origin = "uem.baseline_create.proto")]
	public sealed class BaselineCreate : System.IEquatable<BaselineCreate>, IBaselineEvent, IEvent, IValidatable, IValidatableInternal
	{
		private Baseline _BaselineField;
		private long _SequenceNumberField;

		[Alias("baseline", IsNullable = false)]
		[ProtoBuf.ProtoMemberAttribute(1, Name = "baseline")]
		[Newtonsoft.Json.JsonPropertyAttribute("baseline")]
		[System.Text.Json.Serialization.JsonPropertyNameAttribute("baseline")]
		public Baseline Baseline
		{
			get { return _BaselineField; }
			set { _BaselineField = Validator.ValidateAndReturn<BaselineCreate, Baseline>(this, "baseline", value, false); }
		}

		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMemberAttribute(2, Name = "sequence_number")]
		[Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
		public long SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn<BaselineCreate, long>(this, "sequence_number", value, false); }
		}

		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(BaselineCreate left, BaselineCreate right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(BaselineCreate left, BaselineCreate right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(BaselineCreate other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BaselineCreate);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<BaselineCreate>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { this.Baseline, SequenceNumber };
		}

		private void SetUniqueKeys(dynamic value)
		{
			this.Baseline = value.Baseline;
			SequenceNumber = value.SequenceNumber;
		}
	}
}
