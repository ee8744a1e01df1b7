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
	[Alias("uem.product_touch", SchemaUri = "avro://uem/product_touch")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemProductTouch", Origin = "uem.product_touch.proto")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class ProductTouch : System.IEquatable<V1_Uem_Avro.ProductTouch>, IEvent, IProductEvent, IValidatable, IValidatableInternal {
		
		private System.Guid _TenantUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid {
			get {
				return this._TenantUuidField;
			}
			set {
				this._TenantUuidField = Validator.ValidateAndReturn<V1_Uem_Avro.ProductTouch, System.Guid>(this, "tenant_uuid", value, false);
			}
		}
		
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public String? SerializedTenantUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<String?>();
			}
			set {
				var tenantUuid = ConvertLogicalType.FromSerializedUuid(value);
				this.TenantUuid = tenantUuid ?? DefaultValue.For<System.Guid>();
			}
		}
		
		private System.Guid _ProductUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid ProductUuid {
			get {
				return this._ProductUuidField;
			}
			set {
				this._ProductUuidField = Validator.ValidateAndReturn<V1_Uem_Avro.ProductTouch, System.Guid>(this, "product_uuid", value, false);
			}
		}
		
		[Alias("product_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "product_uuid")]
		[global::Newtonsoft.Json.JsonProperty("product_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("product_uuid")]
		public String? SerializedProductUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(this.ProductUuid) ?? DefaultValue.For<String?>();
			}
			set {
				var productUuid = ConvertLogicalType.FromSerializedUuid(value);
				this.ProductUuid = productUuid ?? DefaultValue.For<System.Guid>();
			}
		}
		
		private long _SequenceNumberField;
		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(3, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber {
			get {
				return this._SequenceNumberField;
			}
			set {
				this._SequenceNumberField = Validator.ValidateAndReturn<V1_Uem_Avro.ProductTouch, System.Int64>(this, "sequence_number", value, false);
			}
		}
		
		private System.Guid? _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? CustomerUuid {
			get {
				return this._CustomerUuidField;
			}
			set {
				this._CustomerUuidField = Validator.ValidateAndReturn<V1_Uem_Avro.ProductTouch, System.Guid?>(this, "customer_uuid", value, true);
			}
		}
		
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(4, Name = "customer_uuid")]
		[NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public String? SerializedCustomerUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			}
			set {
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		#region Operator Overloads
		public static bool operator ==(V1_Uem_Avro.ProductTouch left, V1_Uem_Avro.ProductTouch right) {
			return object.Equals(left, right);
		}
		public static bool operator !=(V1_Uem_Avro.ProductTouch left, V1_Uem_Avro.ProductTouch right) {
			return !object.Equals(left, right);
		}
		#endregion
		
		#region Equality, Comparison, and Hash Code Constructs
		public bool Equals(V1_Uem_Avro.ProductTouch? other) {
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object? obj) {
			return this.Equals(obj as V1_Uem_Avro.ProductTouch);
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
			return (TenantUuid, ProductUuid, SequenceNumber, CustomerUuid);
		}
		
		private void SetUniqueKeys(object value) {
			this.TenantUuid = ((dynamic)value).TenantUuid;
			this.ProductUuid = ((dynamic)value).ProductUuid;
			this.SequenceNumber = ((dynamic)value).SequenceNumber;
			this.CustomerUuid = ((dynamic)value).CustomerUuid;
		}
	}
}
