using LanvaRen.UEM.Messaging;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ProtoBuf;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Immutable;
using Newtonsoft.Json;
using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [ProtoContract(Name = @"DeviceMemory", UseProtoMembersOnly = true, Origin = "device_ns.memory.proto")]
	[Alias("device_ns.memory", SchemaUri = "avro://device_ns/memory")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class Memory : IEquatable<Memory>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		[JsonProperty("external_storage_available_kilobytes")]
		[JsonPropertyName("external_storage_available_kilobytes")]
		[ProtoMember(1, Name = @"external_storage_available_kilobytes")]
		[ProtoBuf.NullWrappedValue]
		[Alias("external_storage_available_kilobytes", IsNullable = true)]
		public double? ExternalStorageAvailableKilobytes
		{
			get => _ExternalStorageAvailableKilobytesField;
			set => _ExternalStorageAvailableKilobytesField = Validator.ValidateAndReturn(this, "external_storage_available_kilobytes", value, true);
		}

	    private double? _ExternalStorageAvailableKilobytesField;

		[JsonProperty("external_storage_total_kilobytes")]
		[JsonPropertyName("external_storage_total_kilobytes")]
		[ProtoMember(2, Name = @"external_storage_total_kilobytes")]
		[ProtoBuf.NullWrappedValue]
		[Alias("external_storage_total_kilobytes", IsNullable = true)]
		public double? ExternalStorageTotalKilobytes
		{
			get => _ExternalStorageTotalKilobytesField;
			set => _ExternalStorageTotalKilobytesField = Validator.ValidateAndReturn(this, "external_storage_total_kilobytes", value, true);
		}

	    private double? _ExternalStorageTotalKilobytesField;

		[JsonProperty("internal_storage_available_kilobytes")]
		[JsonPropertyName("internal_storage_available_kilobytes")]
		[ProtoMember(3, Name = @"internal_storage_available_kilobytes")]
		[ProtoBuf.NullWrappedValue]
		[Alias("internal_storage_available_kilobytes", IsNullable = true)]
		public double? InternalStorageAvailableKilobytes
		{
			get => _InternalStorageAvailableKilobytesField;
			set => _InternalStorageAvailableKilobytesField = Validator.ValidateAndReturn(this, "internal_storage_available_kilobytes", value, true);
		}

	    private double? _InternalStorageAvailableKilobytesField;

		[JsonProperty("internal_storage_total_kilobytes")]
		[JsonPropertyName("internal_storage_total_kilobytes")]
		[ProtoMember(4, Name = @"internal_storage_total_kilobytes")]
		[ProtoBuf.NullWrappedValue]
		[Alias("internal_storage_total_kilobytes", IsNullable = true)]
		public double? InternalStorageTotalKilobytes
		{
			get => _InternalStorageTotalKilobytesField;
			set => _InternalStorageTotalKilobytesField = Validator.ValidateAndReturn(this, "internal_storage_total_kilobytes", value, true);
		}

	    private double? _InternalStorageTotalKilobytesField;

		[JsonProperty("physical_memory_available_kilobytes")]
		[JsonPropertyName("physical_memory_available_kilobytes")]
		[ProtoMember(5, Name = @"physical_memory_available_kilobytes")]
		[ProtoBuf.NullWrappedValue]
		[Alias("physical_memory_available_kilobytes", IsNullable = true)]
		public double? PhysicalMemoryAvailableKilobytes
		{
			get => _PhysicalMemoryAvailableKilobytesField;
			set => _PhysicalMemoryAvailableKilobytesField = Validator.ValidateAndReturn(this, "physical_memory_available_kilobytes", value, true);
		}

	    private double? _PhysicalMemoryAvailableKilobytesField;

		[JsonProperty("physical_memory_total_kilobytes")]
		[JsonPropertyName("physical_memory_total_kilobytes")]
		[ProtoMember(6, Name = @"physical_memory_total_kilobytes")]
		[ProtoBuf.NullWrappedValue]
		[Alias("physical_memory_total_kilobytes", IsNullable = true)]
		public double? PhysicalMemoryTotalKilobytes
		{
			get => _PhysicalMemoryTotalKilobytesField;
			set => _PhysicalMemoryTotalKilobytesField = Validator.ValidateAndReturn(this, "physical_memory_total_kilobytes", value, true);
		}

	    private double? _PhysicalMemoryTotalKilobytesField;

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

	    public static bool operator ==(Memory left, Memory right)
		{
			return object.Equals(left, right);
		}
		
		public static bool operator !=(Memory left, Memory right)
		{
			return !object.Equals(left, right);
		}

	    public bool Equals(Memory other)
	    {
		    return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
	    }

	    public override bool Equals(object obj)
	    {
		    return Equals(obj as Memory);
	    }

	    public override int GetHashCode()
	    {
		    return GetUniqueKeys().GetHashCode();
	    }

	    IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
	    {
		    return Validator.ConvertErrorMap(this, null, groupName);
	    }

	    private object GetUniqueKeys()
	    {
		    return new
		           {
			           _0 = ExternalStorageAvailableKilobytes, // external_storage_available_kilobytes
					   _1 = ExternalStorageTotalKilobytes, // external_storage_total_kilobytes
					   _2 = InternalStorageAvailableKilobytes, // internal_storage_available_kilobytes
					   _3 = InternalStorageTotalKilobytes, // internal_storage_total_kilobytes
					   _4 = PhysicalMemoryAvailableKilobytes, // physical_memory_available_kilobytes
					   _5 = PhysicalMemoryTotalKilobytes, // physical_memory_total_kilobytes
		           };
	    }

	    private void SetUniqueKeys(dynamic value)
	    {
		    ExternalStorageAvailableKilobytes = value.ExternalStorageAvailableKilobytes; // external_storage_available_kilobytes
			ExternalStorageTotalKilobytes = value.ExternalStorageTotalKilobytes; // external_storage_total_kilobytes
			InternalStorageAvailableKilobytes = value.InternalStorageAvailableKilobytes; // internal_storage_available_kilobytes
			InternalStorageTotalKilobytes = value.InternalStorageTotalKilobytes; // internal_storage_total_kilobytes
			PhysicalMemoryAvailableKilobytes = value.PhysicalMemoryAvailableKilobytes; // physical_memory_available_kilobytes
			PhysicalMemoryTotalKilobytes = value.PhysicalMemoryTotalKilobytes; // physical_memory_total_kilobytes
	    }
    }
}
