/*
 * Holds one baseline policy as six checked fields and exposes them to protobuf-net,
 * Newtonsoft.Json and System.Text.Json under snake_case names. Each stored value goes through
 * Validator.ValidateAndReturn with this instance and its field name. ErrorMap is per-instance
 * state, and Validate hands it to ConvertErrorMap. The Guid travels as a string through
 * SerializedUuid. Equality and hashing treat all six fields as one value.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.BaselineNs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Runtime.CompilerServices;

    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(Name = "BaselinePolicy", Origin = "baseline_ns.policy.proto", UseProtoMembersOnly = true)]
    [Alias("baseline_ns.policy", SchemaUri="avro://baseline_ns/policy")]
    public sealed class Policy :
         global::System.IEquatable<Policy>, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IBaselineEntity, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        /// <summary>
        /// Both JSON libraries skip this member, and because the contract sets UseProtoMembersOnly,
        /// protobuf-net skips it too, so SerializedUuid alone carries the Guid.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid {
            get => this._UuidField;
            set => this._UuidField = Validator.ValidateAndReturn(this, "uuid", value);
        }
        private Guid _UuidField;


        [Alias("uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            // If the conversion returns null, DefaultValue.For<string>() is returned in its place.
            get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            // The parsed Guid, or the DefaultValue fallback when parsing yields null, is assigned
            // through Uuid, so it still passes the uuid check.
            set => this.Uuid = value.FromSerializedUuid() ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("status", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "status")]
        [global::Newtonsoft.Json.JsonProperty("status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("status")]
        public SupportedPolicyStatus Status {
            get => this._StatusField;
            set => this._StatusField = Validator.ValidateAndReturn(this, "status", value);
        }
        private SupportedPolicyStatus _StatusField;


        [Alias("type", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "type")]
        [global::Newtonsoft.Json.JsonProperty("type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("type")]
        public SupportedBaselinePolicyType Type {
            get => this._TypeField;
            set => this._TypeField = Validator.ValidateAndReturn(this, "type", value);
        }
        private SupportedBaselinePolicyType _TypeField;


        [Alias("class_name", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = "class_name")]
        [global::Newtonsoft.Json.JsonProperty("class_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("class_name")]
        public SupportedBaselineClassName ClassName {
            get => this._ClassNameField;
            set => this._ClassNameField = Validator.ValidateAndReturn(this, "class_name", value);
        }
        private SupportedBaselineClassName _ClassNameField;


        [Alias("display_name", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = "display_name")]
        [global::Newtonsoft.Json.JsonProperty("display_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("display_name")]
        public string DisplayName {
            get => this._DisplayNameField;
            set => this._DisplayNameField = Validator.ValidateAndReturn(this, "display_name", value);
        }
        private string _DisplayNameField;


        [Alias("path", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = "path")]
        [global::Newtonsoft.Json.JsonProperty("path")]
        [global::System.Text.Json.Serialization.JsonPropertyName("path")]
        public string Path {
            get => this._PathField;
            set => this._PathField = Validator.ValidateAndReturn(this, "path", value);
        }
        private string _PathField;

        /// <summary>
        /// This is implemented explicitly, so it is reachable only through IValidatableInternal,
        /// and the dictionary is created once for each instance.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();


	    /// <summary>
	    /// object.Equals returns true for the same reference or two nulls and false when only one
	    /// side is null, so these operators never call Equals on a null.
	    /// </summary>
	    public static bool operator ==(Policy left, Policy right) => object.Equals(left, right);

	    public static bool operator !=(Policy left, Policy right) => !object.Equals(left, right);

	    /// <summary>
	    /// The != test reaches object.Equals with a null argument and returns without calling back
	    /// into this method.
	    /// </summary>
	    public bool Equals(Policy other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

	    public override bool Equals(object obj) => this.Equals(obj as Policy);

	    /// <summary>
	    /// The hash covers all six mutable fields, so setting any property while the instance sits
	    /// in a hash-based collection moves it out of reach.
	    /// </summary>
	    public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

	    IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => this.ConvertErrorMap(groupName: groupName);

	    object GetUniqueKeys() { 
	        // The anonymous type compares members one by one, and DisplayName and Path compare as
	        // ordinal, case-sensitive strings.
	        return new { this.Uuid, this.Status, this.Type, this.ClassName, this.DisplayName, this.Path } ;
	    }
	    /// <summary>
	    /// Members are bound by name at runtime, and a missing or unassignable member throws.
	    /// Fields are set in the listed order through their checking setters, so a failure part way
	    /// through leaves the earlier fields already changed.
	    /// </summary>
	    void SetUniqueKeys(dynamic value) { 
	        this.Uuid = value.Uuid;
	        this.Status = value.Status;
	        this.Type = value.Type;
	        this.ClassName = value.ClassName;
	        this.DisplayName = value.DisplayName;
	        this.Path = value.Path;
	    }

    }
}
