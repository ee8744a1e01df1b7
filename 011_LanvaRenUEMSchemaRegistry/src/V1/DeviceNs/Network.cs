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
    [ProtoContract(Name = @"DeviceNetwork", UseProtoMembersOnly = true, Origin = "device_ns.network.proto")]
	[Alias("device_ns.network", SchemaUri = "avro://device_ns/network")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class Network : IEquatable<Network>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		[JsonProperty("adapters")]
		[JsonPropertyName("adapters")]
		[ProtoMember(1, Name = @"adapters")]
		[Alias("adapters", IsNullable = false)]
		public IList<NetworkAdapter> Adapters
		{
			get => _AdaptersField;
			set => _AdaptersField = Validator.ValidateAndReturn(this, "adapters", value, false);
		}

	    private IList<NetworkAdapter> _AdaptersField;

		[JsonProperty("public_ip_address")]
		[JsonPropertyName("public_ip_address")]
		[ProtoMember(2, Name = @"public_ip_address")]
		[ProtoBuf.NullWrappedValue]
		[Alias("public_ip_address", IsNullable = true)]
		public string PublicIpAddress
		{
			get => _PublicIpAddressField;
			set => _PublicIpAddressField = Validator.ValidateAndReturn(this, "public_ip_address", value, true);
		}

	    private string _PublicIpAddressField;

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

	    public static bool operator ==(Network left, Network right)
		{
			return object.Equals(left, right);
		}
		
		public static bool operator !=(Network left, Network right)
		{
			return !object.Equals(left, right);
		}

	    public bool Equals(Network other)
	    {
		    return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
	    }

	    public override bool Equals(object obj)
	    {
		    return Equals(obj as Network);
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
			           _0 = CollectionKey.Of(Adapters), // adapters
					   _1 = PublicIpAddress, // public_ip_address
		           };
	    }

	    private void SetUniqueKeys(dynamic value)
	    {
		    Adapters = value.Adapters; // adapters
			PublicIpAddress = value.PublicIpAddress; // public_ip_address
	    }
    }
}
