namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.CodeDom.Compiler;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using global::Avro;
    using global::Avro.Specific;
    using Newtonsoft.Json;
    using ProtoBuf;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = @"UemFileActionCreate", Origin = "uem.file_action_create.proto", UseProtoMembersOnly = true)]
    [Alias("uem.file_action_create", SchemaUri = "avro://uem/file_action_create")]
    public sealed class FileActionCreate : IEquatable<FileActionCreate>, IEvent, IFileActionEvent, IValidatable, IValidatableInternal {
        private FileAction _FileActionField;

        [ProtoMember(1, Name = @"file_action")]
        [Alias(@"file_action", IsNullable = false)]
        [JsonProperty(@"file_action")]
        [System.Text.Json.Serialization.JsonPropertyName(@"file_action")]
        public FileAction FileAction {
            get { return this._FileActionField; }
            set {
                this._FileActionField = Validator.ValidateAndReturn(this, "file_action", value, false);
            }
        }

        private long _SequenceNumberField;

        [ProtoMember(2, Name = @"sequence_number")]
        [Alias(@"sequence_number", IsNullable = false)]
        [JsonProperty(@"sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName(@"sequence_number")]
        public long SequenceNumber {
            get { return this._SequenceNumberField; }
            set {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        #region Equality Operators

        public static bool operator ==(FileActionCreate left, FileActionCreate right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(FileActionCreate left, FileActionCreate right) {
            return !object.Equals(left, right);
        }

        #endregion

        #region IEquatable<T>
        public bool Equals(FileActionCreate other) {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        #endregion

        #region Object Overrides
        public override bool Equals(object obj) {
            return this.Equals(obj as FileActionCreate);
        }

        #endregion

        #region Object Overrides
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }

        #endregion

        #region IValidatable
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        #endregion

        private object GetUniqueKeys() {
            return new { 
                FileAction = this.FileAction,
                SequenceNumber = this.SequenceNumber
            };
        }

        private void SetUniqueKeys(object value) {
            (FileAction, SequenceNumber) = (
                ((FileAction)((dynamic)value).FileAction),
                ((long)((dynamic)value).SequenceNumber)
            );
        }
    }
}
