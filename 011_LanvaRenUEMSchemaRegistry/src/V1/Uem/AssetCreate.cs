namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Text.Json.Serialization;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using Newtonsoft.Json;
    using System.CodeDom.Compiler;
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name="UemAssetCreate", Origin="uem.asset_create.proto")]
    [Alias("uem.asset_create", SchemaUri="avro://uem/asset_create")]
    public sealed class AssetCreate : IEquatable<AssetCreate>, IAssetEvent, IEvent, IValidatable, IValidatableInternal {
        
        private Asset _AssetField;
        
        private long _SequenceNumberField;
        
        [Alias("asset",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name="asset")]
        [global::Newtonsoft.Json.JsonProperty("asset")]
        [global::System.Text.Json.Serialization.JsonPropertyName("asset")]
        public Asset Asset {
            get {
                return this._AssetField;
            }
            set {
                this._AssetField = Validator.ValidateAndReturn<AssetCreate, Asset>(this, "asset", value, false);
            }
        }
        
        [Alias("sequence_number",IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name="sequence_number")]
        [global::Newtonsoft.Json.JsonProperty("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber {
            get {
                return this._SequenceNumberField;
            }
            set {
                this._SequenceNumberField = Validator.ValidateAndReturn<AssetCreate, long>(this, "sequence_number", value, false);
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator == (AssetCreate left, AssetCreate right) {
            return object.Equals(left, right);
        }
        
        public static bool operator != (AssetCreate left, AssetCreate right) {
            return !(object.Equals(left, right));
        }
        
        public bool Equals(AssetCreate other) {
            return !(other == null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj) {
            return this.Equals((obj as AssetCreate));
        }
        
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new ValueTuple<Asset, long>(this.Asset, this.SequenceNumber);
        }
        
        private void SetUniqueKeys(dynamic value) {
            this.Asset = ((Asset)(value.Asset));
            this.SequenceNumber = ((long)(value.SequenceNumber));
        }
    }
}
