#pragma warning disable CS0157
#pragma warning disable CS0169
#pragma warning disable CS1591
#pragma warning disable CS1570
#nullable disable
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Threading;
  using System.Threading.Tasks;
  using LanvaRen.UEM.SchemaRegistry.Events;
  using Microsoft.CSharp.RuntimeBinder;
  using ProtoContract = ProtoBuf.ProtoContractAttribute;
  using ProtoInclude = ProtoBuf.ProtoIncludeAttribute;
  using ProtoMember = ProtoBuf.ProtoMemberAttribute;

  /// <summary>The core envelope for all standard platform events.</summary>
  [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  [Alias("uem.event_protocol", SchemaUri = "avro://uem/event_protocol")]
  [ProtoContract(UseProtoMembersOnly = true, Name = "UemEventProtocol", Origin = "uem.event_protocol.proto")]
  public sealed class EventProtocol : LanvaRen.UEM.Messaging.IMessageWithHeaders, LanvaRen.UEM.Messaging.IMessage, LanvaRen.UEM.Messaging.IMessageBase, IComparable<EventProtocol>, IEquatable<EventProtocol>, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
  {
    [System.NonSerialized] private readonly List<KeyValuePair<string, object>> metadataHeaders = new List<KeyValuePair<string, object>>();
    [System.NonSerialized] private readonly LanvaRen.UEM.SchemaRegistry.Events.MessageHeadersContainer messageHeadersContainer = new LanvaRen.UEM.SchemaRegistry.Events.MessageHeadersContainer();

    #region IMessageBase

    Guid LanvaRen.UEM.Messaging.IMessageBase.Id => Uuid;

    Guid LanvaRen.UEM.Messaging.IMessageBase.CorrelationId => CorrelationId;

    #endregion

    #region IMessage

    Guid LanvaRen.UEM.Messaging.IMessage.TenantUuid => TenantUuid;

    #region IMessageBase

    DateTimeOffset LanvaRen.UEM.Messaging.IMessageBase.Timestamp => Timestamp;

    #endregion

    #endregion

    #region IMessageWithHeaders

    IEnumerable<KeyValuePair<string, object>> LanvaRen.UEM.Messaging.IMessageWithHeaders.GetHeaders() => this.messageHeadersContainer.GetHeaders(() =>
    {
      var headers = Array.Empty<KeyValuePair<string, object>>();
      lock (this.metadataHeaders) { if (this.metadataHeaders.Count > 0) headers = this.metadataHeaders.ToArray(); }
      return this.GetPropertiesWithAliasAsHeaders(new[] { "Payload", "PayloadUniqueKey" }).Concat(headers).Distinct();
    });

    void LanvaRen.UEM.Messaging.IMessageWithHeaders.SetHeaders(IEnumerable<KeyValuePair<string, object>> headers) => this.messageHeadersContainer.SetHeaders(headers);

    #endregion

    /// <summary>Appends the specified metadata (key-value pair) to the headers list.</summary>
    /// <param name="key">The object representing the metadata key.</param>
    /// <param name="value">The value of the metadata object.</param>
    public void AppendMetadata(string key, object value)
    {
      ArgCheck.ThrowIfNullOrWhiteSpace(key, nameof(key));
      ArgCheck.ThrowIfNull(value, nameof(value));
      lock(this.metadataHeaders) { this.metadataHeaders.Add(new KeyValuePair<string, object>(key, value)); }
    }

    /// <summary>Gets the payload converted back to the non-generic object; serializer is determined by header properties.</summary>
    public async Task<object> GetPayloadAsync(ISerializerFactory<SupportedEventProtocolPayloadFormat> serializerFactory, CancellationToken cancellationToken = default)
    {
      ArgCheck.ThrowIfNull(serializerFactory, nameof(serializerFactory));
      return await serializerFactory.GetDeserializer(this.PayloadSchemaName, this.PayloadFormat).DeserializeAsync(this.Payload, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>Sets the payload as the generic type; serializer is determined by header properties.</summary>
    public async Task SetPayloadAsync<T>(T value, ISerializerFactory<SupportedEventProtocolPayloadFormat> serializerFactory, CancellationToken cancellationToken = default)
    {
      ArgCheck.ThrowIfNull(serializerFactory, nameof(serializerFactory));
      this.PayloadSchemaName = AliasExtensions.GetAliasValueOrThrow(typeof(T));
      this.Payload = await serializerFactory.GetSerializer<T>(this.PayloadFormat).SerializeAsync(value, cancellationToken).ConfigureAwait(false);
    }

    private Guid _TenantUuidField;
    private Guid _UuidField;
    private Guid _CorrelationIdField;
    private SupportedEventProtocolPayloadFormat _PayloadFormatField;
    private string _PayloadSchemaNameField;
    private string _PayloadUniqueKeyField;
    private byte[] _PayloadHashField;
    private DateTimeOffset _TimestampField;
    private byte[] _PayloadField;
    private int _PayloadPartIndexField;
    private int _PayloadPartCountField;
    
    /// <summary>Identifier of the source tenant, corresponds to the data owner.</summary>
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    public Guid TenantUuid
    {
      get => this._TenantUuidField;
      set => this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
    }

    /// <summary>Identifier of the source tenant, corresponds to the data owner. Only available to internal serializer.</summary>
    [Alias("tenant_uuid", IsNullable = false)]
    [ProtoMember(1, Name = "tenant_uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
    public string SerializedTenantUuid
    {
      get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
      set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    /// <summary>Unique identifier of the produced event, enforced by the producer.</summary>
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    public Guid Uuid
    {
      get => this._UuidField;
      set => this._UuidField = Validator.ValidateAndReturn(this, "uuid", value);
    }

    /// <summary>Unique identifier of the produced event, enforced by the producer. Only available to internal serializer.</summary>
    [Alias("uuid", IsNullable = false)]
    [ProtoMember(2, Name = "uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
    [global::Newtonsoft.Json.JsonProperty("uuid")]
    public string SerializedUuid
    {
      get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
      set => this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    /// <summary>Identifier of the transaction that generated the event.</summary>
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    public Guid CorrelationId
    {
      get => this._CorrelationIdField;
      set => this._CorrelationIdField = Validator.ValidateAndReturn(this, "correlation_id", value);
    }

    /// <summary>Identifier of the transaction that generated the event. Only available to internal serializer.</summary>
    [Alias("correlation_id", IsNullable = false)]
    [ProtoMember(3, Name = "correlation_id")]
    [global::System.Text.Json.Serialization.JsonPropertyName("correlation_id")]
    [global::Newtonsoft.Json.JsonProperty("correlation_id")]
    public string SerializedCorrelationId
    {
      get => ConvertLogicalType.ToSerializedUuid(this.CorrelationId) ?? DefaultValue.For<string>();
      set => this.CorrelationId = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
    }

    /// <summary>Data format of the event payload.</summary>
    [Alias("payload_format", IsNullable = false)]
    [ProtoMember(4, Name = "payload_format")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload_format")]
    [global::Newtonsoft.Json.JsonProperty("payload_format")]
    public SupportedEventProtocolPayloadFormat PayloadFormat
    {
      get => this._PayloadFormatField;
      set => this._PayloadFormatField = Validator.ValidateAndReturn(this, "payload_format", value);
    }

    /// <summary>Schema name of the payload.</summary>
    [Alias("payload_schema_name", IsNullable = false)]
    [ProtoMember(5, Name = "payload_schema_name")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload_schema_name")]
    [global::Newtonsoft.Json.JsonProperty("payload_schema_name")]
    public string PayloadSchemaName
    {
      get => this._PayloadSchemaNameField;
      set => this._PayloadSchemaNameField = Validator.ValidateAndReturn(this, "payload_schema_name", value);
    }

    /// <summary>A uniquely identifying key of the event payload.</summary>
    [Alias("payload_unique_key", IsNullable = false)]
    [ProtoMember(6, Name = "payload_unique_key")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload_unique_key")]
    [global::Newtonsoft.Json.JsonProperty("payload_unique_key")]
    public string PayloadUniqueKey
    {
      get => this._PayloadUniqueKeyField;
      set => this._PayloadUniqueKeyField = Validator.ValidateAndReturn(this, "payload_unique_key", value);
    }

    /// <summary>The hash of the event payload, for validating integrity.</summary>
    [Alias("payload_hash", IsNullable = false)]
    [ProtoMember(7, Name = "payload_hash")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload_hash")]
    [global::Newtonsoft.Json.JsonProperty("payload_hash")]
    public byte[] PayloadHash
    {
      get => this._PayloadHashField;
      set => this._PayloadHashField = Validator.ValidateAndReturn(this, "payload_hash", value);
    }

    /// <summary>Timestamp when the event was produced.</summary>
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    public DateTimeOffset Timestamp
    {
      get => this._TimestampField;
      set => this._TimestampField = Validator.ValidateAndReturn(this, "timestamp", value);
    }

    /// <summary>Timestamp when the event was produced. Only available to internal serializer.</summary>
    [Alias("timestamp", IsNullable = false)]
    [ProtoMember(8, Name = "timestamp")]
    [global::System.Text.Json.Serialization.JsonPropertyName("timestamp")]
    [global::Newtonsoft.Json.JsonProperty("timestamp")]
    public string SerializedTimestamp
    {
      get => ConvertLogicalType.ToSerializedIso8601Utc(this.Timestamp) ?? DefaultValue.For<string>();
      set => this.Timestamp = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<DateTimeOffset>();
    }

    /// <summary>The source-specific event payload.</summary>
    [Alias("payload", IsNullable = false)]
    [ProtoMember(9, Name = "payload")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload")]
    [global::Newtonsoft.Json.JsonProperty("payload")]
    public byte[] Payload
    {
      get => this._PayloadField;
      set => this._PayloadField = Validator.ValidateAndReturn(this, "payload", value);
    }

    /// <summary>The index of the current payload part in the total number of payload parts.</summary>
    [Alias("payload_part_index", IsNullable = false)]
    [ProtoMember(10, Name = "payload_part_index")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload_part_index")]
    [global::Newtonsoft.Json.JsonProperty("payload_part_index")]
    public int PayloadPartIndex
    {
      get => this._PayloadPartIndexField;
      set => this._PayloadPartIndexField = Validator.ValidateAndReturn(this, "payload_part_index", value);
    }

    /// <summary>The total number of payload parts the message is broken into.</summary>
    [Alias("payload_part_count", IsNullable = false)]
    [ProtoMember(11, Name = "payload_part_count")]
    [global::System.Text.Json.Serialization.JsonPropertyName("payload_part_count")]
    [global::Newtonsoft.Json.JsonProperty("payload_part_count")]
    public int PayloadPartCount
    {
      get => this._PayloadPartCountField;
      set => this._PayloadPartCountField = Validator.ValidateAndReturn(this, "payload_part_count", value);
    }

    #region IValidatableInternal

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    #endregion

    #region IEquatable<EventProtocol>

    public static bool operator ==(EventProtocol left, EventProtocol right) => System.Object.Equals(left, right);

    public static bool operator !=(EventProtocol left, EventProtocol right) => !System.Object.Equals(left, right);

    public int CompareTo(EventProtocol other)
    {
      if (other == null) return 1;

      int result = default; 
      result = this.Uuid.CompareTo(other.Uuid);
      if (result != default) return result;

      return result;
    }

    public bool Equals(EventProtocol other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

    public override bool Equals(object obj) => this.Equals(obj as EventProtocol);

    public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

    #endregion

    #region IValidatable

    IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
      Validator.ConvertErrorMap(this, null, groupName);

    #endregion

    #region IHasDefinedUniqueKeys

    private object GetUniqueKeys() => new
    {
      Uuid
    };

    private void SetUniqueKeys(object value)
    {
      dynamic keys = value;

      this.Uuid = keys.Uuid;
    }

    #endregion
  }
}
