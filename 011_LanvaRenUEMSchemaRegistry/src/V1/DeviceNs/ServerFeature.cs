/*
 * Wraps the Windows details of a server feature and derives an identifier from the Windows feature
 * name. Uuid is recomputed on every read by passing Windows?.Name to ComputedValue.Md5Guid. It
 * goes out as a string through SerializedUuid, whose setter discards incoming data, so a
 * deserialized object reports the value computed from its own name. Equality and hashing use the
 * Windows name, while CompareTo orders by the derived Uuid.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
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
	/// Generated from device_ns.server_feature.proto (Avro: ServerFeature)
	///</summary>
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
	[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true,Name="DeviceServerFeature",Origin="device_ns.server_feature.proto")]
	[Alias("device_ns.server_feature",SchemaUri="avro://device_ns/server_feature")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper","PartialMethodWithSinglePart")]
	public sealed class ServerFeature:
		global::System.IComparable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature>
		,global::System.IEquatable<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature>
		,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity
		,IForceGenerateItemDiff
		,IHasDefinedUniqueKeys
		,IValidatableInternal
	{
		#region Fields
		/// <summary>
		/// May be null; Uuid and the equality key are then both built from a null name.
		/// </summary>
		private LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeatureWindows _WindowsField;
		#endregion
		#region Properties
		///<summary>
		/// Server feature details on Windows platform.
		///</summary>
		[Alias("windows",IsNullable=true)]
		[global::ProtoBuf.ProtoMemberAttribute(1,Name="windows")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("windows")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("windows")]
		public LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeatureWindows Windows
		{
			get
			{
				return this._WindowsField;
			}
			set
			{
				// Replacing Windows changes Uuid, equality and hash together, since all three read
				// Windows?.Name.
				this._WindowsField = Validator.ValidateAndReturn(this, "windows", value, true);
			}
		}
		///<summary>
		/// MD5 hashed as UUID from Feature Name
		///</summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid Uuid
		{
			get
			{
				// No backing field: the value is recomputed on each read, so it follows later
				// changes to Windows or to Windows.Name.
				return ComputedValue.Md5Guid(this.Windows?.Name);
			}
		}
		///<summary>
		/// MD5 hashed as UUID from Feature Name
		///</summary>
		[Alias("uuid",IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(2,Name="uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("uuid")]
		public string SerializedUuid
		{
			get
			{
				return (LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>());
			}
			// Empty body: a uuid read during deserialization is dropped, and the getter keeps
			// reporting the computed value.
			private set
			{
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
		public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature right)
		{
			return object.Equals(left,right);
		}
		///<summary>
		/// operator != - compare by entity keys
		///</summary>
		public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature left,LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature right)
		{
			return !object.Equals(left,right);
		}
		///<summary>
		/// Compares by entity keys
		///</summary>
		public int CompareTo(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature other)
		{
			if (other == null)
			{
				return 1;
			}
			var __result = 0;
			// Orders by the derived Guid, not by the name text, so the sort order follows the
			// computed identifier rather than the alphabetical order of names.
			__result = this.Uuid.CompareTo(other.Uuid);
			if (__result != 0)
			{
				return __result;
			}
			return 0;
		}
		///<summary>
		/// Equality based on defined Avro keys
		///</summary>
		public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature other)
		{
			// Two features are equal only when their Windows names match; Uuid itself is not part
			// of the key.
			return ReferenceEquals(other,null) == false && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ServerFeature);
		}
		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Changing Windows or its Name after the feature is used as a set entry or dictionary
			// key changes this hash and breaks lookup.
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

		/// <summary>
		/// Two features with null Windows both get a null WindowsName key and are therefore equal
		/// to each other.
		/// </summary>
		private object GetUniqueKeys() { return new { WindowsName = this.Windows?.Name }; }
		private void SetUniqueKeys(object value) { 
		// Without a Windows object there is nowhere to store the name, so the key value is not
		// applied and no error is raised.
		if ( (Windows != null)){
		Windows.Name = (string) ((dynamic)value).WindowsName;
		}
		}
		#endregion
	}
}
#pragma warning restore CS0612
#pragma warning restore 1591
#nullable restore
