namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using ProtoBuf;
using global::Avro;
using global::Avro.Specific;
using Newtonsoft.Json;
using Cs = System.SByte;
using Bts = System.Byte;
using Shts = System.Int16;
using Ui = System.UInt32;
using Ss = System.Int32;
using Ul = System.UInt64;
using L = System.Int64;
using F = System.Single;
using D = System.Double;
using C = System.Char;
using S = System.String;
using B = System.Boolean;
using G = System.Guid;
using Dtm = System.DateTimeOffset;
using O = System.Object;
using Fl = System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange>;
using Df = System.Collections.Generic.IDictionary<string, object>;
using Json = System.Text.Json;


[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[ProtoContract(UseProtoMembersOnly = true, Name = "UemContentRepositoryUpdate", Origin = @"uem.content_repository_update.proto")]
[Alias("uem.content_repository_update", SchemaUri = "avro://uem/content_repository_update")]
public sealed class ContentRepositoryUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, IEquatable<ContentRepositoryUpdate>, IContentEvent, IEvent, IValidatable, IValidatableInternal
{

  private G _TenantUuidField;
  private G _ContentRepositoryUuidField;
  private Fl _ChangesField;
  private L _SequenceNumberField;
  private G? _CustomerUuidField;

  [Alias("tenant_uuid", IsNullable = false)]
  [ProtoMember(1, Name = "tenant_uuid")]
  [JsonPropertyAttribute("tenant_uuid")]
  [Json::Serialization.JsonPropertyName("tenant_uuid")]
  public string SerializedTenantUuid
  {
    get
    {
      return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
    }
    set
    {
      TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<G>();
    }
  }

  [JsonIgnore]
  [Json::Serialization.JsonIgnore]
  public G TenantUuid
  {
    get
    {
      return _TenantUuidField;
    }
    set
    {
      _TenantUuidField = Validator.ValidateAndReturn<ContentRepositoryUpdate, G>(this, "tenant_uuid", value, false);
    }
  }

  [Alias("content_repository_uuid", IsNullable = false)]
  [ProtoMember(2, Name = "content_repository_uuid")]
  [JsonPropertyAttribute("content_repository_uuid")]
  [Json::Serialization.JsonPropertyName("content_repository_uuid")]
  public string SerializedContentRepositoryUuid
  {
    get
    {
      return ConvertLogicalType.ToSerializedUuid(ContentRepositoryUuid) ?? DefaultValue.For<string>();
    }
    set
    {
      ContentRepositoryUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<G>();
    }
  }

  [JsonIgnore]
  [Json::Serialization.JsonIgnore]
  public G ContentRepositoryUuid
  {
    get
    {
      return _ContentRepositoryUuidField;
    }
    set
    {
      _ContentRepositoryUuidField = Validator.ValidateAndReturn<ContentRepositoryUpdate, G>(this, "content_repository_uuid", value, false);
    }
  }

  [Alias("changes", IsNullable = false)]
  [ProtoMember(3, Name = "changes")]
  [JsonPropertyAttribute("changes")]
  [Json::Serialization.JsonPropertyName("changes")]
  public Fl Changes
  {
    get
    {
      return _ChangesField;
    }
    set
    {
      _ChangesField = Validator.ValidateAndReturn<ContentRepositoryUpdate, Fl>(this, "changes", value, false);
    }
  }

  [Alias("sequence_number", IsNullable = false)]
  [ProtoMember(4, Name = "sequence_number")]
  [JsonPropertyAttribute("sequence_number")]
  [Json::Serialization.JsonPropertyName("sequence_number")]
  public L SequenceNumber
  {
    get
    {
      return _SequenceNumberField;
    }
    set
    {
      _SequenceNumberField = Validator.ValidateAndReturn<ContentRepositoryUpdate, L>(this, "sequence_number", value, false);
    }
  }

  [Alias("customer_uuid", IsNullable = true)]
  [ProtoMember(5, Name = "customer_uuid")]
  [NullWrappedValue]
  [JsonPropertyAttribute("customer_uuid")]
  [Json::Serialization.JsonPropertyName("customer_uuid")]
  public string SerializedCustomerUuid
  {
    get
    {
      return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
    }
    set
    {
      CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
    }
  }

  [JsonIgnore]
  [Json::Serialization.JsonIgnore]
  public G? CustomerUuid
  {
    get
    {
      return _CustomerUuidField;
    }
    set
    {
      _CustomerUuidField = Validator.ValidateAndReturn<ContentRepositoryUpdate, G?>(this, "customer_uuid", value, true);
    }
  }

  Df IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

  public static bool operator ==(ContentRepositoryUpdate left, ContentRepositoryUpdate right)
  {
    return object.Equals(left, right);
  }

  public static bool operator !=(ContentRepositoryUpdate left, ContentRepositoryUpdate right)
  {
    return !object.Equals(left, right);
  }

  public bool Equals(ContentRepositoryUpdate other)
  {
    return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
  }

  public override bool Equals(object obj)
  {
    return this.Equals(obj as ContentRepositoryUpdate);
  }

  public override int GetHashCode()
  {
    return this.GetUniqueKeys().GetHashCode();
  }

  System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
  {
    return Validator.ConvertErrorMap<ContentRepositoryUpdate>(this, null, groupName);
  }

  private object GetUniqueKeys()
  {
    return new
    {
      this.TenantUuid,
      this.ContentRepositoryUuid,
      this.Changes,
      this.SequenceNumber,
      this.CustomerUuid
    };
  }

  private void SetUniqueKeys(dynamic value)
  {
    this.TenantUuid = value.TenantUuid;
    this.ContentRepositoryUuid = value.ContentRepositoryUuid;
    this.Changes = value.Changes;
    this.SequenceNumber = value.SequenceNumber;
    this.CustomerUuid = value.CustomerUuid;
  }
}
