/*
 * Pairs the name of a third-party provider integration with the device's identifier in that
 * provider. Both values map to protobuf fields 1 and 2 and to the two JSON libraries. Both setters
 * store what Validator.ValidateAndReturn returns, with the provider passed as not nullable and the
 * identifier as nullable. Equality, the operators and the hash code treat the pair as one
 * anonymous key, so records match only when both the provider and the identifier match.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	///<summary>
	/// Generated from device_ns.security.proto (Avro: ThirdPartyProviderInfoData)
	///</summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true,Name="DeviceThirdPartyProviderInfoData",Origin="device_ns.security.proto")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper","PartialMethodWithSinglePart")]
	public sealed class ThirdPartyProviderInfoData:
		global::System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData>
		,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity
		,IValidatableInternal
	{
		#region Fields
		/// <summary>
		/// First half of the composite key; its setter validates it as not nullable.
		/// </summary>
		private string _ThirdPartyProviderField;
		/// <summary>
		/// Second half of the key; null counts as its own key value, so ("X", null) and ("X", "1")
		/// are different records.
		/// </summary>
		private string _ThirdPartyDeviceIdentifierField;
		#endregion
		#region Properties
		///<summary>
		/// The name of the third party provider integration.
		///</summary>
		[Alias("third_party_provider",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(1,Name="third_party_provider")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("third_party_provider")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("third_party_provider")]
		public string ThirdPartyProvider
		{
			get
			{
				return this._ThirdPartyProviderField;
			}
			set
			{
				this._ThirdPartyProviderField = Validator.ValidateAndReturn(this, "third_party_provider", value, false);
			}
		}
		///<summary>
		/// The device's identifier from the third party provider integration.
		///</summary>
		[Alias("third_party_device_identifier",IsNullable=true)]
		[global::ProtoBuf.ProtoMemberAttribute(2,Name="third_party_device_identifier")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("third_party_device_identifier")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("third_party_device_identifier")]
		public string ThirdPartyDeviceIdentifier
		{
			get
			{
				return this._ThirdPartyDeviceIdentifierField;
			}
			set
			{
				// The true flag matches IsNullable=true in the Alias above, and the protobuf-net
				// NullWrappedValue attribute lets a null identifier be carried on the protobuf
				// wire.
				this._ThirdPartyDeviceIdentifierField = Validator.ValidateAndReturn(this, "third_party_device_identifier", value, true);
			}
		}
		#endregion
		#region IValidatableInternal
		/// <inheritdoc />
		global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
		#region operators
		///<summary>
		/// operator == - compare by entity keys
		///</summary>
		public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData right)
		{
			// Goes through object.Equals, so two nulls are equal, and a null on one side gives
			// false without calling the typed Equals.
			return object.Equals(left,right);
		}
		///<summary>
		/// operator != - compare by entity keys
		///</summary>
		public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData right)
		{
			return !object.Equals(left,right);
		}
		///<summary>
		/// Equality based on defined Avro keys
		///</summary>
		public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData other)
		{
			// Anonymous-type equality compares each member with the default string comparer,
			// ordinal and case-sensitive; ("X","1") equals another ("X","1") but not ("x","1").
			return ReferenceEquals(other,null) == false && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ThirdPartyProviderInfoData);
		}
		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Equal pairs hash equally; changing either string after the record is used as a
			// dictionary key or set entry breaks lookup.
			return GetUniqueKeys().GetHashCode();
		}
		#endregion
		#region IValidatableInternal Members
		/// <inheritdoc />
		global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this,null, groupName);
		}
		#endregion

		#region private unique key helpers

		private object GetUniqueKeys() { return new { this.ThirdPartyProvider, this.ThirdPartyDeviceIdentifier }; }
		/// <summary>
		/// Assigns the provider first, then the identifier, each through its validating setter,
		/// reading both members from the argument by run-time binding.
		/// </summary>
		private void SetUniqueKeys(object value) {
		ThirdPartyProvider = (string) ((dynamic)value).ThirdPartyProvider;
		ThirdPartyDeviceIdentifier = (string) ((dynamic)value).ThirdPartyDeviceIdentifier;
		}
		#endregion
	}
}
#pragma warning restore CS0612
#pragma warning restore 1591
#nullable restore
