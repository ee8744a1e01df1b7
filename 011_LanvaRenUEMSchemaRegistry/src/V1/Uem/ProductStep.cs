using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using LanvaRen.UEM.Messaging;
using Avro.Generic;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
 	/// <summary>
 	/// ProductStep entity
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(Name = "UemProductStep", UseProtoMembersOnly = true, Origin = "uem.product.proto")]
	public sealed partial class ProductStep : IEquatable<ProductStep>, IEntity, IProductEntity, IValidatable, IValidatableInternal
	{
		private Guid _ResourceUuidField;
		private SupportedProductStepType _StepTypeField;
		private int _StepNumberField;

		static partial void OnInit();

		static ProductStep()
		{
				OnInit();
		}

		/// <summary>
 		/// Resource UUID, unique identifier of user / device / app / book / book_content
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid ResourceUuid
		{
			get
			{
				return _ResourceUuidField;
			}
			set
			{
				_ResourceUuidField = Validator.ValidateAndReturn<ProductStep, Guid>(this, "resource_uuid", value, false);
			}
		}

		/// <returns>
		/// Stringified UUID
		/// </returns>
		[Alias("resource_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "resource_uuid")]
		[Newtonsoft.Json.JsonProperty("resource_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("resource_uuid")]
		public string SerializedResourceUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(ResourceUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				ResourceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}

		/// <summary>
 		/// Resource type of the step
		/// </summary>
		[Alias("step_type", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "step_type")]
		[Newtonsoft.Json.JsonProperty("step_type")]
		[System.Text.Json.Serialization.JsonPropertyName("step_type")]
		public SupportedProductStepType StepType
		{
			get
			{
				return _StepTypeField;
			}
			set
			{
				_StepTypeField = Validator.ValidateAndReturn<ProductStep, SupportedProductStepType>(this, "step_type", value, false);
			}
		}

		/// <summary>
 		/// Step number
		/// </summary>
		[Alias("step_number", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "step_number")]
		[Newtonsoft.Json.JsonProperty("step_number")]
		[System.Text.Json.Serialization.JsonPropertyName("step_number")]
		public int StepNumber
		{
			get
			{
				return _StepNumberField;
			}
			set
			{
				_StepNumberField = Validator.ValidateAndReturn<ProductStep, int>(this, "step_number", value, false);
			}
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(ProductStep left, ProductStep right)
		{
			return object.Equals(left, right);
		}
		public static bool operator !=(ProductStep left, ProductStep right)
		{
			return !object.Equals(left, right);
		}
		public bool Equals(ProductStep other)
		{
			return (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as ProductStep);
		}
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		object GetUniqueKeys()
		{
			return new
			{
				ResourceUuid,
				StepType,
				StepNumber
			};
		}
		void SetUniqueKeys(object value)
		{
			ResourceUuid = ((dynamic)value).ResourceUuid;
			StepType = ((dynamic)value).StepType;
			StepNumber = ((dynamic)value).StepNumber;
		}
    }
}
