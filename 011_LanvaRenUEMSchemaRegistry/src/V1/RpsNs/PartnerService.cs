using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro;
using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.SchemaRegistry.V1;
using LanvaRen.UEM.SchemaRegistry.V1.RpsNs;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace LanvaRen.UEM.SchemaRegistry.V1.RpsNs
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias(@"rps_ns.partner_service",SchemaUri="avro://rps_ns/partner_service")]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true,Name="RpsPartnerService",Origin="rps_ns.partner_service.proto")]
    public sealed class PartnerService : IEquatable<PartnerService>, IEntity, IRuntimePlatformEntity, IValidatable, IValidatableInternal
    {
        private string _NameField;
        private Guid _UuidField;
        private string _DescriptionField;
        private PartnerServiceTypes _TypeField;
        private ServiceStatuses _ServiceStatusField;
        private string _OauthClientIdField;
        private IList<string> _SupportedDeviceTypesField;
        
        [Alias(@"name",IsNullable= false)]
        [global::ProtoBuf.ProtoMember(1, Name = "name"), Newtonsoft.Json.JsonProperty("name"),System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name 
        { 
            get  =>  _NameField;
            set  =>  _NameField = Validator.ValidateAndReturn(this, "name", value, false);
        }
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid 
        { 
            get  =>  _UuidField;
            set  =>  _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
        }
        [Alias(@"uuid",IsNullable= false)]
        [global::ProtoBuf.ProtoMember(2, Name = "uuid"), Newtonsoft.Json.JsonProperty("uuid"),System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid 
        { 
            get  =>  ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            set  =>  Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }
        [Alias(@"description",IsNullable= true)]
        [global::ProtoBuf.ProtoMember(3, Name = "description"),ProtoBuf.NullWrappedValue,Newtonsoft.Json.JsonProperty("description"),System.Text.Json.Serialization.JsonPropertyName("description")]
        public string Description 
        { 
            get  =>  _DescriptionField;
            set  =>  _DescriptionField = Validator.ValidateAndReturn(this, "description", value, true);
        }
        [Alias(@"type",IsNullable= false)]
        [global::ProtoBuf.ProtoMember(4, Name = "type"), Newtonsoft.Json.JsonProperty("type"),System.Text.Json.Serialization.JsonPropertyName("type")]
        public PartnerServiceTypes Type 
        { 
            get  =>  _TypeField;
            set  =>  _TypeField = Validator.ValidateAndReturn(this, "type", value, false);
        }
        [Alias(@"service_status",IsNullable= false)]
        [global::ProtoBuf.ProtoMember(5, Name = "service_status"), Newtonsoft.Json.JsonProperty("service_status"),System.Text.Json.Serialization.JsonPropertyName("service_status")]
        public ServiceStatuses ServiceStatus 
        { 
            get  =>  _ServiceStatusField;
            set  =>  _ServiceStatusField = Validator.ValidateAndReturn(this, "service_status", value, false);
        }
        [Alias(@"oauth_client_id",IsNullable= true)]
        [global::ProtoBuf.ProtoMember(6, Name = "oauth_client_id"),ProtoBuf.NullWrappedValue,Newtonsoft.Json.JsonProperty("oauth_client_id"),System.Text.Json.Serialization.JsonPropertyName("oauth_client_id")]
        public string OauthClientId 
        { 
            get  =>  _OauthClientIdField;
            set  =>  _OauthClientIdField = Validator.ValidateAndReturn(this, "oauth_client_id", value, true);
        }
        [Alias(@"supported_device_types",IsNullable= false)]
        [global::ProtoBuf.ProtoMember(7, Name = "supported_device_types"), Newtonsoft.Json.JsonProperty("supported_device_types"),System.Text.Json.Serialization.JsonPropertyName("supported_device_types")]
        public IList<string> SupportedDeviceTypes 
        { 
            get  =>  _SupportedDeviceTypesField;
            set  =>  _SupportedDeviceTypesField = Validator.ValidateAndReturn(this, "supported_device_types", value, false);
        }  
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(PartnerService left, PartnerService right) => Equals(left, right);
        public static bool operator !=(PartnerService left, PartnerService right) => !Equals(left, right);
        public bool Equals(PartnerService other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as PartnerService);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
            Validator.ConvertErrorMap<PartnerService>(this, null, groupName);

        private object GetUniqueKeys() => (Name, Uuid, Description, Type, ServiceStatus, OauthClientId, CollectionKey.Of(SupportedDeviceTypes));
        private void SetUniqueKeys(object values)
        {
            Name = ((dynamic)values).Name;
            Uuid = ((dynamic)values).Uuid;
            Description = ((dynamic)values).Description;
            Type = ((dynamic)values).Type;
            ServiceStatus = ((dynamic)values).ServiceStatus;
            OauthClientId = ((dynamic)values).OauthClientId;
            SupportedDeviceTypes = ((dynamic)values).SupportedDeviceTypes;
        }
    }
}
