using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro;
using Avro.Generic;
using Avro.IO;
using Avro.Specific;
using Json = System.Text.Json;
using ProtoBuf;
using V1_Uem_Avro = LanvaRen.UEM.SchemaRegistry.V1.Uem;

#nullable enable
#pragma warning disable CS1591,CS1573,CS0419,CS8019,CS1570,CS1584,CS1658,CS8600,CS8601,CS8602,CS8603,CS8604,CS8618,CS8625,CS8629,CS8765

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	[Alias("uem.profile_create", SchemaUri = "avro://uem/profile_create")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemProfileCreate", Origin = "uem.profile_create.proto")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class ProfileCreate : System.IEquatable<V1_Uem_Avro.ProfileCreate>, IEvent, IProfileEvent, IValidatable, IValidatableInternal {
		
		private Profile _ProfileField;
		[Alias("profile", IsNullable = false)]
		[ProtoMember(1, Name = "profile")]
		[global::Newtonsoft.Json.JsonProperty("profile")]
		[global::System.Text.Json.Serialization.JsonPropertyName("profile")]
		public Profile Profile {
			get {
				return this._ProfileField;
			}
			set {
				this._ProfileField = Validator.ValidateAndReturn<V1_Uem_Avro.ProfileCreate, Profile>(this, "profile", value, false);
			}
		}
		
		private long _SequenceNumberField;
		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(2, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber {
			get {
				return this._SequenceNumberField;
			}
			set {
				this._SequenceNumberField = Validator.ValidateAndReturn<V1_Uem_Avro.ProfileCreate, System.Int64>(this, "sequence_number", value, false);
			}
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		#region Operator Overloads
		public static bool operator ==(V1_Uem_Avro.ProfileCreate left, V1_Uem_Avro.ProfileCreate right) {
			return object.Equals(left, right);
		}
		public static bool operator !=(V1_Uem_Avro.ProfileCreate left, V1_Uem_Avro.ProfileCreate right) {
			return !object.Equals(left, right);
		}
		#endregion
		
		#region Equality, Comparison, and Hash Code Constructs
		public bool Equals(V1_Uem_Avro.ProfileCreate? other) {
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object? obj) {
			return this.Equals(obj as V1_Uem_Avro.ProfileCreate);
		}

		public override int GetHashCode() {
			return this.GetUniqueKeys().GetHashCode();
		}
		#endregion
		
		#region Validation
		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		#endregion
		
		private object GetUniqueKeys() {
			return (Profile, SequenceNumber);
		}
		
		private void SetUniqueKeys(object value) {
			this.Profile = ((dynamic)value).Profile;
			this.SequenceNumber = ((dynamic)value).SequenceNumber;
		}
	}
}
