namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using LanvaRen.UEM.SchemaRegistry;
    using LanvaRen.UEM.SchemaRegistry.V1.Uem;
    using Newtonsoft.Json;
    using ProtoBuf;
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Text.Json.Serialization;
    
    [Alias(@"uem.os_update_create", SchemaUri=@"avro://uem/os_update_create")]
    [ProtoContract(Name=@"UemOsUpdateCreate", Origin=@"uem.os_update_create.proto", UseProtoMembersOnly=true)]
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class OsUpdateCreate : System.IEquatable<OsUpdateCreate>, IEvent, IOsUpdateEvent, IValidatable, IValidatableInternal
    {
        
        private OsUpdate _OsUpdateField;
        
        private long _SequenceNumberField;
        
        [Alias(@"os_update", IsNullable=false)]
        [ProtoMember(1, Name=@"os_update")]
        [JsonProperty("os_update")]
        [System.Text.Json.Serialization.JsonPropertyName("os_update")]
        public OsUpdate OsUpdate
        {
            get
            {
                return this._OsUpdateField;
            }
            set
            {
                this._OsUpdateField = Validator.ValidateAndReturn(this, "os_update", value, false);
            }
        }
        
        [Alias(@"sequence_number", IsNullable=false)]
        [ProtoMember(2, Name=@"sequence_number")]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator ==(OsUpdateCreate left, OsUpdateCreate right)
        {
            return object.Equals(left, right);
        }
        
        public static bool operator !=(OsUpdateCreate left, OsUpdateCreate right)
        {
            return !(object.Equals(left, right));
        }
        
        public bool Equals(OsUpdateCreate other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return Equals(obj as OsUpdateCreate);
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
                OsUpdate = this.OsUpdate,
                SequenceNumber = this.SequenceNumber,
            };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            this.OsUpdate = value.OsUpdate;
            this.SequenceNumber = value.SequenceNumber;
        }
    }
}
