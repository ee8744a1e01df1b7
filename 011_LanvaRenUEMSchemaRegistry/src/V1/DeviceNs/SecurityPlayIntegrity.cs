/*
 * Holds a device's list of Play Integrity recognition verdicts and maps it to protobuf, Newtonsoft
 * and System.Text.Json under the single name recognition_verdict. Writes to the list go through
 * Validator.ValidateAndReturn, and its return value is what gets stored. Validate asks
 * Validator.ConvertErrorMap for the result for a given group. Equality, both operators and the
 * hash code all derive from the one anonymous key object built by GetUniqueKeys, so they agree
 * with each other.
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
	/// Generated from device_ns.security.proto (Avro: SecurityPlayIntegrity)
	///</summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true,Name="DeviceSecurityPlayIntegrity",Origin="device_ns.security.proto")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper","PartialMethodWithSinglePart")]
	public sealed class SecurityPlayIntegrity:
		global::System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity>
		,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity
		,IValidatableInternal
	{
		#region Fields
		/// <summary>
		/// Backing store for RecognitionVerdict; it starts null and may stay null, since the setter
		/// passes true as the nullable flag.
		/// </summary>
		private global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityPlayIntegrityRecognitionVerdict> _RecognitionVerdictField;
		#endregion
		#region Properties
		///<summary>
		/// Enum values from RecognitionVerdict below are supplied from https://developer.android.com/google/play/integrity/verdicts#recognition.
		///</summary>
		[Alias("recognition_verdict",IsNullable=true)]
		[global::ProtoBuf.ProtoMemberAttribute(1,Name="recognition_verdict")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("recognition_verdict")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("recognition_verdict")]
		public global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityPlayIntegrityRecognitionVerdict> RecognitionVerdict
		{
			get
			{
				return this._RecognitionVerdictField;
			}
			set
			{
				// The field receives whatever the validator returns, not the raw argument, so the
				// name string and flag here must match the Alias attribute above.
				this._RecognitionVerdictField = Validator.ValidateAndReturn(this, "recognition_verdict", value, true);
			}
		}
		#endregion
		#region IValidatableInternal
		/// <inheritdoc />
		global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			// Created once per instance and never replaced; only its contents can change.
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
		#region operators
		///<summary>
		/// operator == - compare by entity keys
		///</summary>
		public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity right)
		{
			// object.Equals returns true for two nulls and false when only one side is null, and
			// otherwise calls the Equals(object) override, so neither operator throws on null.
			return object.Equals(left,right);
		}
		///<summary>
		/// operator != - compare by entity keys
		///</summary>
		public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity right)
		{
			return !object.Equals(left,right);
		}
		///<summary>
		/// Equality based on defined Avro keys
		///</summary>
		public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity other)
		{
			// The anonymous key object compares the RecognitionVerdict items, so two records holding
			// distinct list instances with the same items are equal.
			return ReferenceEquals(other,null) == false && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SecurityPlayIntegrity);
		}
		/// <inheritdoc />
		public override int GetHashCode()
		{
			// The hash comes from the same key object Equals uses, so equal records hash equally;
			// changing the list after a record is used as a set entry or dictionary key can hide
			// it from lookup.
			return GetUniqueKeys().GetHashCode();
		}
		#endregion
		#region IValidatableInternal Members
		/// <inheritdoc />
		global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			// Passes null as the second argument, so only this instance and the group name reach
			// the converter.
			return Validator.ConvertErrorMap(this,null, groupName);
		}
		#endregion

		#region private unique key helpers

		private object GetUniqueKeys() { return new { RecognitionVerdict = CollectionKey.Of(this.RecognitionVerdict) }; }
		/// <summary>
		/// Reads RecognitionVerdict from the argument by run-time binding, casts it to the verdict
		/// list and assigns it through the validating setter; an argument that lacks that member or
		/// holds another type fails at run time.
		/// </summary>
		private void SetUniqueKeys(object value) { RecognitionVerdict = ((global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSecurityPlayIntegrityRecognitionVerdict>)((dynamic) value).RecognitionVerdict); }
		#endregion
	}
}
#pragma warning restore CS0612
#pragma warning restore 1591
#nullable restore
