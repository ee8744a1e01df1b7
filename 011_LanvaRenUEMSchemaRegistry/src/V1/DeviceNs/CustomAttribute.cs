using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.Collections;
using Newtonsoft.Json;
using Microsoft.Extensions.ObjectPool;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.custom_attribute", SchemaUri = "avro://device_ns/custom_attribute")]
    [global::ProtoBuf.ProtoContractAttribute(Name = @"DeviceCustomAttribute", UseProtoMembersOnly = true, Origin = @"device_ns.custom_attribute.proto")]
    public sealed class CustomAttribute : global::System.IComparable<CustomAttribute>, global::System.IEquatable<CustomAttribute>, IValidatable, IValidatableInternal, IDeviceEntity, IEntity, global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys
    {
        private string _ApplicationGroupNameField;
        [Alias(@"application_group_name", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"application_group_name")]
        [Newtonsoft.Json.JsonProperty("application_group_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("application_group_name")]
        public string ApplicationGroupName
        {
            get
            {
                return _ApplicationGroupNameField;
            }
            set
            {
                _ApplicationGroupNameField = Validator.ValidateAndReturn(this, @"application_group_name", value);
            }
        }

        private string _NameField;
        [Alias(@"name", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"name")]
        [Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return _NameField;
            }
            set
            {
                _NameField = Validator.ValidateAndReturn(this, @"name", value);
            }
        }

        private string _ValueField;
        [Alias(@"value", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"value")]
        [Newtonsoft.Json.JsonProperty("value")]
        [global::System.Text.Json.Serialization.JsonPropertyName("value")]
        public string Value
        {
            get
            {
                return _ValueField;
            }
            set
            {
                _ValueField = Validator.ValidateAndReturn(this, @"value", value);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object> {{"application_group_name", null!}, {"name", null!}, {"value", null!}};            

        public static bool operator == (CustomAttribute left, CustomAttribute right)
        {
            return Equals(left, right);
        }

        public static bool operator != (CustomAttribute left, CustomAttribute right)
        {
            return !Equals(left, right);
        }


        public int CompareTo(CustomAttribute other)
        {
            if(other == null)
            {
                return 1;
            }

            var result = 0;
            result = ApplicationGroupName.CompareTo(other.ApplicationGroupName);
            if(result != 0)
            {
                return result;
            }

            result = Name.CompareTo(other.Name);
            if(result != 0)
            {
                return result;
            }

            return 0;
        }

        public bool Equals(CustomAttribute other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CustomAttribute);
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
            return new {
                ApplicationGroupName,
                Name,
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            ApplicationGroupName = value.ApplicationGroupName;
            Name = value.Name;
        }
    }
}
