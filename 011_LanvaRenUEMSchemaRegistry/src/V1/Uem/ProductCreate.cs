/*
 * Carries a product-creation event made of a Product and a sequence number, serialized through
 * Avro aliases, protobuf tags 1 and 2 and both JSON libraries. Each setter passes its value to
 * Validator.ValidateAndReturn with its field name and a non-null flag before storing the result.
 * Validate hands the instance and group name to Validator.ConvertErrorMap. Equality and hashing
 * combine both stored values.
 */
#nullable enable
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using System.Numerics;
  using global::Avro;
  using global::Avro.Specific;
  using ProtoBuf;
  using LanvaRen.UEM.Messaging;

	#pragma warning disable CS1591

	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.product_create", SchemaUri = "avro://uem/product_create")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemProductCreate", Origin = "uem.product_create.proto")]
	public sealed class ProductCreate : IEquatable<ProductCreate>, global::LanvaRen.UEM.SchemaRegistry.IEvent, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IProductEvent, IValidatable, IValidatableInternal
	{
		private Product _ProductField;
		private long _SequenceNumberField;

		[Alias("product", IsNullable = false)]
		[ProtoMember(1, Name = "product")]
		[global::Newtonsoft.Json.JsonProperty("product")]
		[global::System.Text.Json.Serialization.JsonPropertyName("product")]
		public Product Product
		{      
			get
			{
				return  this._ProductField;
			}
			set
			{
				this._ProductField = Validator.ValidateAndReturn(this, "product", value, false);
			}
		}


		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(2, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{      
			get
			{
				return  this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
			}
		}

		/// <summary>
		/// One dictionary per instance, created at construction and reachable only through the
		/// IValidatableInternal interface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// object.Equals treats two nulls as equal and one null as unequal before calling
		/// Equals(object), so neither operator throws on null.
		/// </summary>
		public static bool operator ==(ProductCreate left, ProductCreate right) {
			return object.Equals((object)left, (object)right);
		}

		public static bool operator !=(ProductCreate left, ProductCreate right) {
			return !object.Equals((object)left, (object)right);
		}

		public bool Equals(ProductCreate other) {
			// The null test uses operator !=, which object.Equals resolves by reference for a null
			// operand, so it does not recurse.
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj) {
			return Equals(obj as ProductCreate);
		}

		public override int GetHashCode() {
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}

		private object GetUniqueKeys() {
			// Product is compared with its own Equals and GetHashCode, so two events match only as
			// far as that type considers their products equal.
			return new { this.Product, SequenceNumber };
		}

		/// <summary>
		/// Assigns through the setters so validation runs again; value is bound at runtime and must
		/// expose Product and SequenceNumber.
		/// </summary>
		private void SetUniqueKeys(dynamic value) {
			this.Product = value.Product;
			this.SequenceNumber = value.SequenceNumber;
		}
	}
}
