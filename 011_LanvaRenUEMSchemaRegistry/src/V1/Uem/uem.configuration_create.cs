using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;

using Microsoft.Extensions.ObjectPool;

using Newtonsoft.Json;

using ProtoBuf;

using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.configuration_create", SchemaUri = "avro://uem/configuration_create")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = "UemConfigurationCreate", Origin = "uem.configuration_create.proto", UseProtoMembersOnly = true)]
    public sealed class ConfigurationCreate:
        System.IEquatable<ConfigurationCreate>, IConfigurationEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Configuration _ConfigurationField;

        private long _SequenceNumberField;

        [Alias("configuration", IsNullable = false)]
        [ProtoMember(1, Name = "configuration")]
        [Newtonsoft.Json.JsonProperty("configuration")]
        [System.Text.Json.Serialization.JsonPropertyName("configuration")]
        public Configuration Configuration
        {
            get => _ConfigurationField;
            set => _ConfigurationField = Validator.ValidateAndReturn(this, "configuration", value, false);
        }

        [Alias("sequence_number", IsNullable = false)]
        [ProtoMember(2, Name = "sequence_number")]
        [Newtonsoft.Json.JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(ConfigurationCreate left, ConfigurationCreate right) => object.Equals(left, right);

        public static bool operator !=(ConfigurationCreate left, ConfigurationCreate right) => !object.Equals(left, right);

        public bool Equals(ConfigurationCreate other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object other) => Equals(other as ConfigurationCreate);

        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { Configuration, SequenceNumber };

        private void SetUniqueKeys(dynamic value)
        {
            Configuration = value.Configuration;
            SequenceNumber = value.SequenceNumber;
        }
    }
}
