namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Collections.Immutable;
    using System.Linq.Expressions;
    using System.Text.Json.Serialization;
    using Microsoft.Extensions.DependencyInjection;
    using Newtonsoft.Json;
    using ProtoBuf;
    using LanvaRen.UEM.Messaging;
    using LanvaRen.UEM.SchemaRegistry.Events;
    
    /// <summary>
    /// Describes event metadata for an event that failed to process and was sent to the dead letter queue.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.dlq_event_protocol", SchemaUri = "avro://uem/dlq_event_protocol")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemDlqEventProtocol", Origin = "uem.dlq_event_protocol.proto")]
    public sealed partial class DlqEventProtocol : IMessageWithHeaders, IEquatable<DlqEventProtocol>, IEvent, IValidatable, IValidatableInternal
    {
        [NonSerialized]
        private readonly Func<IEnumerable<KeyValuePair<string, object>>> getPayloadHeaders;
        [NonSerialized]
        private readonly MessageHeadersContainer messageHeadersContainer;
        static DlqEventProtocol()
        {
            Validator.RuleFor<DlqEventProtocol, byte[]>(s => s.Payload, (_, val) => val.Length > 0 ? null : "Should not be empty.");
        }
    
        public DlqEventProtocol()
        {
            this.messageHeadersContainer = new MessageHeadersContainer();
            this.getPayloadHeaders = Enumerable.Empty<KeyValuePair<string, object>>;
        }

        public DlqEventProtocol(long errorCode, string failureMessage, byte[] payload, Func<IEnumerable<KeyValuePair<string, object>>> getPayloadHeaders = default) : this()
        {
            this.Id = Guid.NewGuid();
            this.CorrelationId = Guid.NewGuid();
            this.TenantUuid = Guid.NewGuid();
            this.Timestamp = DateTimeOffset.UtcNow;
            this.ErrorCode = errorCode;
            this.FailureMessage = failureMessage;
            this.Payload = payload;
            if (getPayloadHeaders is not null) this.getPayloadHeaders = getPayloadHeaders;
        }
    
        private long _ErrorCodeField;
        [Alias("error_code", IsNullable = false)]
        [ProtoMember(1, Name = "error_code")]
        [JsonProperty("error_code"), JsonPropertyName("error_code")]
        public long ErrorCode
        {
            get { return _ErrorCodeField; }
            set { _ErrorCodeField = Validator.ValidateAndReturn(this, "error_code", value, false); }
        }
    
        private long _OffsetField;
        [Alias("offset", IsNullable = false)]
        [ProtoMember(2, Name = "offset")]
        [JsonProperty("offset"), JsonPropertyName("offset")]
        public long Offset
        {
            get { return _OffsetField; }
            set { _OffsetField = Validator.ValidateAndReturn(this, "offset", value, false); }
        }
    
        private long _PartitionIndexField;
        [Alias("partition_index", IsNullable = false)]
        [ProtoMember(3, Name = "partition_index")]
        [JsonProperty("partition_index"), JsonPropertyName("partition_index")]
        public long PartitionIndex
        {
            get { return _PartitionIndexField; }
            set { _PartitionIndexField = Validator.ValidateAndReturn(this, "partition_index", value, false); }
        }
    
        private string _FailureMessageField;
        [Alias("failure_message", IsNullable = false)]
        [ProtoMember(4, Name = "failure_message")]
        [JsonProperty("failure_message"), JsonPropertyName("failure_message")]
        public string FailureMessage
        {
            get { return _FailureMessageField; }
            set { _FailureMessageField = Validator.ValidateAndReturn(this, "failure_message", value, false); }
        }
    
        private byte[] _PayloadField;
        [Alias("payload", IsNullable = false)]
        [ProtoMember(5, Name = "payload")]
        [JsonProperty("payload"), JsonPropertyName("payload")]
        public byte[] Payload
        {
            get { return _PayloadField; }
            set { _PayloadField = Validator.ValidateAndReturn(this, "payload", value, false); }
        }
    
        private IDictionary<string, string> _MetadataField;
        [Alias("metadata", IsNullable = true)]
        [ProtoMember(6, Name = "metadata")]
        [JsonProperty("metadata"), JsonPropertyName("metadata")]
        public IDictionary<string, string> Metadata
        {
            get { return _MetadataField; }
            set { _MetadataField = Validator.ValidateAndReturn(this, "metadata", value, true); }
        }
    
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    
        public Guid Id { get; }
        public Guid CorrelationId { get; private set; }
        public Guid TenantUuid { get; private set; }
        public DateTimeOffset Timestamp { get; }
    
        IEnumerable<KeyValuePair<string, object>> IMessageWithHeaders.GetHeaders()
        {
            return messageHeadersContainer.GetHeaders(
                () => this.GetPropertiesWithAliasAsHeaders(
                    nameof(Payload),
                    nameof(Metadata)
                )
                    .Concat(GetMetadataForHeaders())
                    .Concat(getPayloadHeaders())
                    .Distinct());
        }
    
        void IMessageWithHeaders.SetHeaders(IEnumerable<KeyValuePair<string, object>> headers)
        {
            messageHeadersContainer.SetHeaders(headers);
        }
    
        private IEnumerable<KeyValuePair<string, object>> GetMetadataForHeaders()
        {
            if (Metadata?.Count > 0)
            {
                var prefix = GetAliasPath(d => d.Metadata);
                foreach (var item in Metadata)
                    yield return new KeyValuePair<string, object>($"{prefix}.{item.Key}", item.Value);
            }
        }
    
        public static bool operator ==(DlqEventProtocol left, DlqEventProtocol right) => object.Equals(left, right);
        public static bool operator !=(DlqEventProtocol left, DlqEventProtocol right) => !object.Equals(left, right);
        public bool Equals(DlqEventProtocol other) =>
            other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as DlqEventProtocol);
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
    
        private object GetUniqueKeys()
        {
            return new
            {
                ErrorCode,
                Offset,
                PartitionIndex,
                FailureMessage,
                Payload = Payload is null ? null : Convert.ToBase64String(Payload),
                Metadata = CollectionKey.Of(Metadata)
            };
        }
        
        private void SetUniqueKeys(dynamic value)
        {
            ErrorCode = value.ErrorCode;
            Offset = value.Offset;
            PartitionIndex = value.PartitionIndex;
            FailureMessage = value.FailureMessage;
            Payload = value.Payload;
            Metadata = value.Metadata;
        }
    
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        internal static string GetAliasPath<TProp>(Expression<Func<DlqEventProtocol, TProp>> expr) => expr.ToAliasPath();
    }
}
