using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;

#pragma warning disable CS1591, CS0612, CS3021, IDE1006

#nullable enable
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Represents the Uem.Device record JSON schema.
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.device", SchemaUri = "avro://uem/device")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemDevice", Origin = "uem.device.proto")]
    public sealed class Device
        : Events.ICreatable<V1.Uem.Device, V1.Uem.DeviceCreate>, Events.IEntityRef<V1.Uem.Device>, Events.IDeletable<V1.Uem.Device, V1.Uem.DeviceDelete>, Events.IUpdatable<V1.Uem.Device, V1.Uem.DeviceUpdate>, Events.IFullStateCapturable<V1.Uem.Device, V1.Uem.DeviceFullState>, Events.IHasOrganizationGroupUuid, IComparable<V1.Uem.Device>, IEquatable<V1.Uem.Device>, IAuditable, V1.DeviceNs.IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
    {
        static Device()
        {
            Validator.ComplexRuleFor<V1.Uem.Device>(ValidateEnrollmentUser);
            Validator.ComplexRuleFor<V1.Uem.Device>(ValidateHubVersionCode);
        }

        object Events.IEntityRef<V1.Uem.Device>.UniqueKeys => GetUniqueKeys();
        object Events.IUpdatable<V1.Uem.Device, V1.Uem.DeviceUpdate>.UniqueKeys { get => GetUniqueKeys(); set => SetUniqueKeys(value); }

        V1.Uem.DeviceCreate Events.ICreatable<V1.Uem.Device, V1.Uem.DeviceCreate>.GetEventPayload(long sequenceNumber)
            => new V1.Uem.DeviceCreate
            {
                Device = this,
                SequenceNumber = sequenceNumber,
            };

        V1.Uem.DeviceDelete Events.IDeletable<V1.Uem.Device, V1.Uem.DeviceDelete>.GetEventPayload(long sequenceNumber)
            => new V1.Uem.DeviceDelete
            {
                TenantUuid = this.TenantUuid,
                DeviceUuid = this.Uuid,
                ChannelUuid = this.ChannelUuid,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };

        V1.Uem.DeviceUpdate Events.IUpdatable<V1.Uem.Device, V1.Uem.DeviceUpdate>.GetEventPayload(long sequenceNumber)
            => new V1.Uem.DeviceUpdate
            {
                TenantUuid = this.TenantUuid,
                DeviceUuid = this.Uuid,
                ChannelUuid = this.ChannelUuid,
                ChannelContext = this.ChannelContext,
                SequenceNumber = sequenceNumber,
                CustomerUuid = this.CustomerUuid,
            };

        V1.Uem.DeviceFullState Events.IFullStateCapturable<V1.Uem.Device, V1.Uem.DeviceFullState>.GetEventPayload(long sequenceNumber)
            => new V1.Uem.DeviceFullState
            {
                SequenceNumber = sequenceNumber,
                ChannelContext = this.ChannelContext,
                DeviceUuid = this.Uuid,
                ChannelUuid = this.ChannelUuid,
                TenantUuid = this.TenantUuid,
                Attributes = new List<V1.EventNs.AttributeChange>(),
                CustomerUuid = this.CustomerUuid,
            };

        #region validators

        private static IEnumerable<string> ValidateEnrollmentUser(V1.Uem.Device device)
        {
            if (device.EnrollmentUserUuid == null || device.Enrollment?.IsCheckedOut == null)
            {
                return Array.Empty<string>();
            }

            if (device.Enrollment.IsCheckedOut == true && device.Enrollment.LastCheckoutEnrollmentUserUuid != null && device.EnrollmentUserUuid != device.Enrollment.LastCheckoutEnrollmentUserUuid)
            {
                return new[] { "Enrollment user is not same as checkout user when device is checked out." };
            }

            if (device.Enrollment.IsCheckedOut == false && device.Enrollment.StagingUserUuid != null && device.EnrollmentUserUuid != device.Enrollment.StagingUserUuid)
            {
                return new[] { "Enrollment user is not same as staging user when device is checked in." };
            }
            return Array.Empty<string>();
        }

        private static IEnumerable<string> ValidateHubVersionCode(V1.Uem.Device device)
        {
            if (device.Type != EntityNs.SupportedDeviceType.ANDROID)
            {
                return Array.Empty<string>();
            }

            var hubVersionCode = device.System?.HubVersionCode;
            if (hubVersionCode == null)
            {
                return Array.Empty<string>();
            }

            var hubApplication = device.Applications?.FirstOrDefault(a => a.BundleIdentifier == "com.lanvaren.androidagent");
            if (hubApplication == null)
            {
                return Array.Empty<string>();
            }

            return hubApplication.VersionCode == device.System.HubVersionCode
                ? Array.Empty<string>()
                : new[] { "version_code for Hub application in device_ns.application must match hub_version_code in device_ns.system." };
        }
        #endregion

        #region EqualityContract, IComparable implementation

        /// <summary>
        /// Compares this instance with a specified object and indicates whether this instance precedes, follows, or appears in the same position in the sort order as the specified object
        /// </summary>
        /// <param name="other">An object to compare to this instance</param>
        /// <returns>
        /// returns &lt; 0, if this instance precedes obj in the sort order; returns 0, if this instance occurs in the same position in the sort order as obj; returns &gt; 0, if this instance follows obj in the sort order.
        /// returns &gt; 0 if obj is null
        /// </returns>
        public int CompareTo(V1.Uem.Device? other)
        {
            if (other is null)
            {
                return +1;
            }

            var result = 0;
            result = this.Uuid.CompareTo(other.Uuid);
            if (result != 0)
            {
                return result;
            }

            result = this.ChannelUuid.CompareTo(other.ChannelUuid);
            if (result != 0)
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Tests if this instance is "equal" to another instance
        /// </summary>
        /// <param name="other">The other instance to compare to</param>
        /// <returns>true if this object is the same as the obj argument; false otherwise.</returns>
        public bool Equals(V1.Uem.Device? other)
            => other is not null
                && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <summary>
        /// Tests if this instance is "equal" to another instance
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>true if this object is the same as the obj argument; false otherwise.</returns>
        public override bool Equals(object? obj)
            => Equals(obj as V1.Uem.Device);

        /// <summary>
        /// Gets the hash code of this instance
        /// </summary>
        public override int GetHashCode()
            => this.GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Determines if an instance is equal to another
        /// </summary>
        /// <param name="left">The left-hand side instance</param>
        /// <param name="right">The right-hand side instance</param>
        /// <returns>true if the two instances are equal; false otherwise</returns>
        public static bool operator ==(V1.Uem.Device? left, V1.Uem.Device? right)
            => object.Equals(left, right);

        /// <summary>
        /// Determines if an instance is not equal to another
        /// </summary>
        /// <param name="left">The left-hand side instance</param>
        /// <param name="right">The right-hand side instance</param>
        /// <returns>true if the two instances are not equal; false otherwise</returns>
        public static bool operator !=(V1.Uem.Device? left, V1.Uem.Device? right)
            => !object.Equals(left, right);

        #endregion
        System.Collections.Immutable.IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName)
            => Validator.ConvertErrorMap<V1.Uem.Device>(this, null, groupName);

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        private object GetUniqueKeys() => new
        {
            Uuid = this.Uuid,
            ChannelUuid = this.ChannelUuid,
        };

        private void SetUniqueKeys(object value)
        {
            this.Uuid = ((dynamic)value).Uuid;
            this.ChannelUuid = ((dynamic)value).ChannelUuid;
        }

        #region public properties

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get => this._TenantUuidField;
            set => this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string? SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid Uuid
        {
            get => this._UuidField;
            set => this._UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
        }

        [Alias("uuid", IsNullable = false)]
        [ProtoMember(2, Name = "uuid")]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string? SerializedUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
            set => this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("channel_context", IsNullable = false)]
        [ProtoMember(3, Name = "channel_context")]
        [Newtonsoft.Json.JsonProperty("channel_context")]
        [System.Text.Json.Serialization.JsonPropertyName("channel_context")]
        public V1.DeviceNs.SupportedChannelContext ChannelContext
        {
            get => this._ChannelContextField;
            set => this._ChannelContextField = Validator.ValidateAndReturn(this, "channel_context", value, isNullable: false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid ChannelUuid
        {
            get => this._ChannelUuidField;
            set => this._ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, isNullable: false);
        }

        [Alias("channel_uuid", IsNullable = false)]
        [ProtoMember(4, Name = "channel_uuid")]
        [Newtonsoft.Json.JsonProperty("channel_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
        public string? SerializedChannelUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.ChannelUuid) ?? DefaultValue.For<string>();
            set => this.ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("audit", IsNullable = false)]
        [ProtoMember(5, Name = "audit")]
        [Newtonsoft.Json.JsonProperty("audit")]
        [System.Text.Json.Serialization.JsonPropertyName("audit")]
        public V1.EntityNs.Audit Audit
        {
            get => this._AuditField;
            set => this._AuditField = Validator.ValidateAndReturn(this, "audit", value, isNullable: false);
        }

        [Alias("family", IsNullable = false)]
        [ProtoMember(6, Name = "family")]
        [Newtonsoft.Json.JsonProperty("family")]
        [System.Text.Json.Serialization.JsonPropertyName("family")]
        public SupportedDeviceFamily Family
        {
            get => this._FamilyField;
            set => this._FamilyField = Validator.ValidateAndReturn(this, "family", value, isNullable: false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.DateTimeOffset LastSeenAt
        {
            get => this._LastSeenAtField;
            set => this._LastSeenAtField = Validator.ValidateAndReturn(this, "last_seen_at", value, isNullable: false);
        }

        [Alias("last_seen_at", IsNullable = false)]
        [ProtoMember(7, Name = "last_seen_at")]
        [Newtonsoft.Json.JsonProperty("last_seen_at")]
        [System.Text.Json.Serialization.JsonPropertyName("last_seen_at")]
        public string? SerializedLastSeenAt
        {
            get => ConvertLogicalType.ToSerializedIso8601Utc(this.LastSeenAt) ?? DefaultValue.For<string>();
            set => this.LastSeenAt = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<global::System.DateTimeOffset>();
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid OrganizationGroupUuid
        {
            get => this._OrganizationGroupUuidField;
            set => this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, isNullable: false);
        }

        [Alias("organization_group_uuid", IsNullable = false)]
        [ProtoMember(8, Name = "organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string? SerializedOrganizationGroupUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            set => this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("ownership", IsNullable = false)]
        [ProtoMember(9, Name = "ownership")]
        [Newtonsoft.Json.JsonProperty("ownership")]
        [System.Text.Json.Serialization.JsonPropertyName("ownership")]
        public SupportedDeviceOwnership Ownership
        {
            get => this._OwnershipField;
            set => this._OwnershipField = Validator.ValidateAndReturn(this, "ownership", value, isNullable: false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Collections.Generic.IList<System.Guid> ParentOrganizationGroupUuids
        {
            get => this._ParentOrganizationGroupUuidsField;
            set => this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, isNullable: false);
        }

        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [ProtoMember(10, Name = "parent_organization_group_uuids")]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        public System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            get => this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            set => this.ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList();
        }

        [Alias("reported_udid", IsNullable = false)]
        [ProtoMember(11, Name = "reported_udid")]
        [Newtonsoft.Json.JsonProperty("reported_udid")]
        [System.Text.Json.Serialization.JsonPropertyName("reported_udid")]
        public string ReportedUdid
        {
            get => this._ReportedUdidField;
            set => this._ReportedUdidField = Validator.ValidateAndReturn(this, "reported_udid", value, isNullable: false);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Collections.Generic.IList<System.Guid> TagUuids
        {
            get => this._TagUuidsField;
            set => this._TagUuidsField = Validator.ValidateAndReturn(this, "tag_uuids", value, isNullable: false);
        }

        [Alias("tag_uuids", IsNullable = false)]
        [ProtoMember(12, Name = "tag_uuids")]
        [Newtonsoft.Json.JsonProperty("tag_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("tag_uuids")]
        public System.Collections.Immutable.IImmutableList<string> SerializedTagUuids
        {
            get => this.TagUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            set => this.TagUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList();
        }

        [Alias("type", IsNullable = false)]
        [ProtoMember(13, Name = "type")]
        [Newtonsoft.Json.JsonProperty("type")]
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public V1.EntityNs.SupportedDeviceType Type
        {
            get => this._TypeField;
            set => this._TypeField = Validator.ValidateAndReturn(this, "type", value, isNullable: false);
        }

        [Alias("asset_number", IsNullable = true)]
        [ProtoMember(14, Name = "asset_number")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("asset_number")]
        [System.Text.Json.Serialization.JsonPropertyName("asset_number")]
        public string? AssetNumber
        {
            get => this._AssetNumberField;
            set => this._AssetNumberField = Validator.ValidateAndReturn(this, "asset_number", value, isNullable: true);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? EnrollmentUserUuid
        {
            get => this._EnrollmentUserUuidField;
            set => this._EnrollmentUserUuidField = Validator.ValidateAndReturn(this, "enrollment_user_uuid", value, isNullable: true);
        }

        [Alias("enrollment_user_uuid", IsNullable = true)]
        [ProtoMember(15, Name = "enrollment_user_uuid")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("enrollment_user_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("enrollment_user_uuid")]
        public string? SerializedEnrollmentUserUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.EnrollmentUserUuid);
            set => this.EnrollmentUserUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        [Alias("friendly_name", IsNullable = true)]
        [ProtoMember(16, Name = "friendly_name")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("friendly_name")]
        [System.Text.Json.Serialization.JsonPropertyName("friendly_name")]
        public string? FriendlyName
        {
            get => this._FriendlyNameField;
            set => this._FriendlyNameField = Validator.ValidateAndReturn(this, "friendly_name", value, isNullable: true);
        }

        [Alias("is_lost_mode_enabled", IsNullable = true)]
        [ProtoMember(17, Name = "is_lost_mode_enabled")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("is_lost_mode_enabled")]
        [System.Text.Json.Serialization.JsonPropertyName("is_lost_mode_enabled")]
        public bool? IsLostModeEnabled
        {
            get => this._IsLostModeEnabledField;
            set => this._IsLostModeEnabledField = Validator.ValidateAndReturn(this, "is_lost_mode_enabled", value, isNullable: true);
        }

        [Alias("model_name", IsNullable = true)]
        [ProtoMember(18, Name = "model_name")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("model_name")]
        [System.Text.Json.Serialization.JsonPropertyName("model_name")]
        public string? ModelName
        {
            get => this._ModelNameField;
            set => this._ModelNameField = Validator.ValidateAndReturn(this, "model_name", value, isNullable: true);
        }

        [Alias("product_name", IsNullable = true)]
        [ProtoMember(19, Name = "product_name")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("product_name")]
        [System.Text.Json.Serialization.JsonPropertyName("product_name")]
        public string? ProductName
        {
            get => this._ProductNameField;
            set => this._ProductNameField = Validator.ValidateAndReturn(this, "product_name", value, isNullable: true);
        }

        [Alias("reported_name", IsNullable = true)]
        [ProtoMember(20, Name = "reported_name")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("reported_name")]
        [System.Text.Json.Serialization.JsonPropertyName("reported_name")]
        public string? ReportedName
        {
            get => this._ReportedNameField;
            set => this._ReportedNameField = Validator.ValidateAndReturn(this, "reported_name", value, isNullable: true);
        }

        [Alias("applications", IsNullable = true)]
        [ProtoMember(21, Name = "applications")]
        [Newtonsoft.Json.JsonProperty("applications")]
        [System.Text.Json.Serialization.JsonPropertyName("applications")]
        public System.Collections.Generic.IList<V1.DeviceNs.Application>? Applications
        {
            get => this._ApplicationsField;
            set => this._ApplicationsField = Validator.ValidateAndReturn(this, "applications", value, isNullable: true);
        }

        [Alias("bios", IsNullable = true)]
        [ProtoMember(22, Name = "bios")]
        [Newtonsoft.Json.JsonProperty("bios")]
        [System.Text.Json.Serialization.JsonPropertyName("bios")]
        public V1.DeviceNs.Bios? Bios
        {
            get => this._BiosField;
            set => this._BiosField = Validator.ValidateAndReturn(this, "bios", value, isNullable: true);
        }

        [Alias("cell_information", IsNullable = true)]
        [ProtoMember(23, Name = "cell_information")]
        [Newtonsoft.Json.JsonProperty("cell_information")]
        [System.Text.Json.Serialization.JsonPropertyName("cell_information")]
        public V1.DeviceNs.CellInformation? CellInformation
        {
            get => this._CellInformationField;
            set => this._CellInformationField = Validator.ValidateAndReturn(this, "cell_information", value, isNullable: true);
        }

        [Alias("certificates", IsNullable = true)]
        [ProtoMember(24, Name = "certificates")]
        [Newtonsoft.Json.JsonProperty("certificates")]
        [System.Text.Json.Serialization.JsonPropertyName("certificates")]
        public System.Collections.Generic.IList<V1.DeviceNs.Certificate>? Certificates
        {
            get => this._CertificatesField;
            set => this._CertificatesField = Validator.ValidateAndReturn(this, "certificates", value, isNullable: true);
        }

        [Alias("custom_attributes", IsNullable = true)]
        [ProtoMember(25, Name = "custom_attributes")]
        [Newtonsoft.Json.JsonProperty("custom_attributes")]
        [System.Text.Json.Serialization.JsonPropertyName("custom_attributes")]
        public System.Collections.Generic.IList<V1.DeviceNs.CustomAttribute>? CustomAttributes
        {
            get => this._CustomAttributesField;
            set => this._CustomAttributesField = Validator.ValidateAndReturn(this, "custom_attributes", value, isNullable: true);
        }

        [Alias("enrollment", IsNullable = true)]
        [ProtoMember(26, Name = "enrollment")]
        [Newtonsoft.Json.JsonProperty("enrollment")]
        [System.Text.Json.Serialization.JsonPropertyName("enrollment")]
        public V1.DeviceNs.Enrollment? Enrollment
        {
            get => this._EnrollmentField;
            set => this._EnrollmentField = Validator.ValidateAndReturn(this, "enrollment", value, isNullable: true);
        }

        [Alias("is_shared_device", IsNullable = true)]
        [ProtoMember(27, Name = "is_shared_device")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("is_shared_device")]
        [System.Text.Json.Serialization.JsonPropertyName("is_shared_device")]
        public bool? IsSharedDevice
        {
            get => this._IsSharedDeviceField;
            set => this._IsSharedDeviceField = Validator.ValidateAndReturn(this, "is_shared_device", value, isNullable: true);
        }

        [Alias("gps", IsNullable = true)]
        [ProtoMember(28, Name = "gps")]
        [Newtonsoft.Json.JsonProperty("gps")]
        [System.Text.Json.Serialization.JsonPropertyName("gps")]
        public V1.DeviceNs.Gps? Gps
        {
            get => this._GpsField;
            set => this._GpsField = Validator.ValidateAndReturn(this, "gps", value, isNullable: true);
        }

        [Alias("management_provider", IsNullable = true)]
        [ProtoMember(29, Name = "management_provider")]
        [Newtonsoft.Json.JsonProperty("management_provider")]
        [System.Text.Json.Serialization.JsonPropertyName("management_provider")]
        public V1.DeviceNs.ManagementProvider? ManagementProvider
        {
            get => this._ManagementProviderField;
            set => this._ManagementProviderField = Validator.ValidateAndReturn(this, "management_provider", value, isNullable: true);
        }

        [Alias("memory", IsNullable = true)]
        [ProtoMember(30, Name = "memory")]
        [Newtonsoft.Json.JsonProperty("memory")]
        [System.Text.Json.Serialization.JsonPropertyName("memory")]
        public V1.DeviceNs.Memory? Memory
        {
            get => this._MemoryField;
            set => this._MemoryField = Validator.ValidateAndReturn(this, "memory", value, isNullable: true);
        }

        [Alias("network", IsNullable = true)]
        [ProtoMember(31, Name = "network")]
        [Newtonsoft.Json.JsonProperty("network")]
        [System.Text.Json.Serialization.JsonPropertyName("network")]
        public V1.DeviceNs.Network? Network
        {
            get => this._NetworkField;
            set => this._NetworkField = Validator.ValidateAndReturn(this, "network", value, isNullable: true);
        }

        [Alias("os_updates", IsNullable = true)]
        [ProtoMember(32, Name = "os_updates")]
        [Newtonsoft.Json.JsonProperty("os_updates")]
        [System.Text.Json.Serialization.JsonPropertyName("os_updates")]
        public System.Collections.Generic.IList<V1.DeviceNs.OsUpdate>? OsUpdates
        {
            get => this._OsUpdatesField;
            set => this._OsUpdatesField = Validator.ValidateAndReturn(this, "os_updates", value, isNullable: true);
        }

        [Alias("power", IsNullable = true)]
        [ProtoMember(33, Name = "power")]
        [Newtonsoft.Json.JsonProperty("power")]
        [System.Text.Json.Serialization.JsonPropertyName("power")]
        public V1.DeviceNs.Power? Power
        {
            get => this._PowerField;
            set => this._PowerField = Validator.ValidateAndReturn(this, "power", value, isNullable: true);
        }

        [Alias("products", IsNullable = true)]
        [ProtoMember(34, Name = "products")]
        [Newtonsoft.Json.JsonProperty("products")]
        [System.Text.Json.Serialization.JsonPropertyName("products")]
        public System.Collections.Generic.IList<V1.DeviceNs.Product>? Products
        {
            get => this._ProductsField;
            set => this._ProductsField = Validator.ValidateAndReturn(this, "products", value, isNullable: true);
        }

        [Alias("profiles", IsNullable = true)]
        [ProtoMember(35, Name = "profiles")]
        [Newtonsoft.Json.JsonProperty("profiles")]
        [System.Text.Json.Serialization.JsonPropertyName("profiles")]
        public System.Collections.Generic.IList<V1.DeviceNs.Profile>? Profiles
        {
            get => this._ProfilesField;
            set => this._ProfilesField = Validator.ValidateAndReturn(this, "profiles", value, isNullable: true);
        }

        [Alias("security", IsNullable = true)]
        [ProtoMember(36, Name = "security")]
        [Newtonsoft.Json.JsonProperty("security")]
        [System.Text.Json.Serialization.JsonPropertyName("security")]
        public V1.DeviceNs.Security? Security
        {
            get => this._SecurityField;
            set => this._SecurityField = Validator.ValidateAndReturn(this, "security", value, isNullable: true);
        }

        [Alias("sensors", IsNullable = true)]
        [ProtoMember(37, Name = "sensors")]
        [Newtonsoft.Json.JsonProperty("sensors")]
        [System.Text.Json.Serialization.JsonPropertyName("sensors")]
        public System.Collections.Generic.IList<V1.DeviceNs.Sensor>? Sensors
        {
            get => this._SensorsField;
            set => this._SensorsField = Validator.ValidateAndReturn(this, "sensors", value, isNullable: true);
        }

        [Alias("system", IsNullable = true)]
        [ProtoMember(38, Name = "system")]
        [Newtonsoft.Json.JsonProperty("system")]
        [System.Text.Json.Serialization.JsonPropertyName("system")]
        public V1.DeviceNs.System? System
        {
            get => this._SystemField;
            set => this._SystemField = Validator.ValidateAndReturn(this, "system", value, isNullable: true);
        }

        [Alias("time_zone", IsNullable = true)]
        [ProtoMember(39, Name = "time_zone")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("time_zone")]
        [System.Text.Json.Serialization.JsonPropertyName("time_zone")]
        public string? TimeZone
        {
            get => this._TimeZoneField;
            set => this._TimeZoneField = Validator.ValidateAndReturn(this, "time_zone", value, isNullable: true);
        }

        [Alias("trust_policies", IsNullable = true)]
        [ProtoMember(40, Name = "trust_policies")]
        [Newtonsoft.Json.JsonProperty("trust_policies")]
        [System.Text.Json.Serialization.JsonPropertyName("trust_policies")]
        public System.Collections.Generic.IList<V1.DeviceNs.TrustPolicy>? TrustPolicies
        {
            get => this._TrustPoliciesField;
            set => this._TrustPoliciesField = Validator.ValidateAndReturn(this, "trust_policies", value, isNullable: true);
        }

        [Alias("workflows", IsNullable = true)]
        [ProtoMember(41, Name = "workflows")]
        [Newtonsoft.Json.JsonProperty("workflows")]
        [System.Text.Json.Serialization.JsonPropertyName("workflows")]
        public System.Collections.Generic.IList<V1.DeviceNs.Workflow>? Workflows
        {
            get => this._WorkflowsField;
            set => this._WorkflowsField = Validator.ValidateAndReturn(this, "workflows", value, isNullable: true);
        }

        [Alias("workflow_steps", IsNullable = true)]
        [ProtoMember(42, Name = "workflow_steps")]
        [Newtonsoft.Json.JsonProperty("workflow_steps")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_steps")]
        public System.Collections.Generic.IList<V1.DeviceNs.WorkflowStep>? WorkflowSteps
        {
            get => this._WorkflowStepsField;
            set => this._WorkflowStepsField = Validator.ValidateAndReturn(this, "workflow_steps", value, isNullable: true);
        }

        [Alias("health_attestation", IsNullable = true)]
        [ProtoMember(43, Name = "health_attestation")]
        [Newtonsoft.Json.JsonProperty("health_attestation")]
        [System.Text.Json.Serialization.JsonPropertyName("health_attestation")]
        public V1.DeviceNs.HealthAttestation? HealthAttestation
        {
            get => this._HealthAttestationField;
            set => this._HealthAttestationField = Validator.ValidateAndReturn(this, "health_attestation", value, isNullable: true);
        }

        [Alias("file_actions", IsNullable = true)]
        [ProtoMember(44, Name = "file_actions")]
        [Newtonsoft.Json.JsonProperty("file_actions")]
        [System.Text.Json.Serialization.JsonPropertyName("file_actions")]
        public System.Collections.Generic.IList<V1.DeviceNs.FileAction>? FileActions
        {
            get => this._FileActionsField;
            set => this._FileActionsField = Validator.ValidateAndReturn(this, "file_actions", value, isNullable: true);
        }

        [Alias("content_status", IsNullable = true)]
        [ProtoMember(45, Name = "content_status")]
        [Newtonsoft.Json.JsonProperty("content_status")]
        [System.Text.Json.Serialization.JsonPropertyName("content_status")]
        public System.Collections.Generic.IList<V1.DeviceNs.ContentStatus>? ContentStatus
        {
            get => this._ContentStatusField;
            set => this._ContentStatusField = Validator.ValidateAndReturn(this, "content_status", value, isNullable: true);
        }

        [Alias("activity", IsNullable = true)]
        [ProtoMember(46, Name = "activity")]
        [Newtonsoft.Json.JsonProperty("activity")]
        [System.Text.Json.Serialization.JsonPropertyName("activity")]
        public V1.DeviceNs.Activity? Activity
        {
            get => this._ActivityField;
            set => this._ActivityField = Validator.ValidateAndReturn(this, "activity", value, isNullable: true);
        }

        [Alias("event_actions", IsNullable = true)]
        [ProtoMember(47, Name = "event_actions")]
        [Newtonsoft.Json.JsonProperty("event_actions")]
        [System.Text.Json.Serialization.JsonPropertyName("event_actions")]
        public System.Collections.Generic.IList<V1.DeviceNs.EventAction>? EventActions
        {
            get => this._EventActionsField;
            set => this._EventActionsField = Validator.ValidateAndReturn(this, "event_actions", value, isNullable: true);
        }

        [Alias("assets", IsNullable = true)]
        [ProtoMember(48, Name = "assets")]
        [Newtonsoft.Json.JsonProperty("assets")]
        [System.Text.Json.Serialization.JsonPropertyName("assets")]
        public System.Collections.Generic.IList<V1.DeviceNs.Asset>? Assets
        {
            get => this._AssetsField;
            set => this._AssetsField = Validator.ValidateAndReturn(this, "assets", value, isNullable: true);
        }

        [Alias("device_category_name", IsNullable = true)]
        [ProtoMember(49, Name = "device_category_name")]
        [Newtonsoft.Json.JsonProperty("device_category_name")]
        [System.Text.Json.Serialization.JsonPropertyName("device_category_name")]
        public SupportedDeviceCategoryName? DeviceCategoryName
        {
            get => this._DeviceCategoryNameField;
            set => this._DeviceCategoryNameField = Validator.ValidateAndReturn(this, "device_category_name", value, isNullable: true);
        }

        [Alias("is_user_enrolled", IsNullable = true)]
        [ProtoMember(50, Name = "is_user_enrolled")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("is_user_enrolled")]
        [System.Text.Json.Serialization.JsonPropertyName("is_user_enrolled")]
        public bool? IsUserEnrolled
        {
            get => this._IsUserEnrolledField;
            set => this._IsUserEnrolledField = Validator.ValidateAndReturn(this, "is_user_enrolled", value, isNullable: true);
        }

        [Alias("content_compliance", IsNullable = true)]
        [ProtoMember(51, Name = "content_compliance")]
        [Newtonsoft.Json.JsonProperty("content_compliance")]
        [System.Text.Json.Serialization.JsonPropertyName("content_compliance")]
        public V1.DeviceNs.ContentCompliance? ContentCompliance
        {
            get => this._ContentComplianceField;
            set => this._ContentComplianceField = Validator.ValidateAndReturn(this, "content_compliance", value, isNullable: true);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get => this._CustomerUuidField;
            set => this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
        }

        [Alias("customer_uuid", IsNullable = true)]
        [ProtoMember(52, Name = "customer_uuid")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string? SerializedCustomerUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        [Alias("compliance_status", IsNullable = false)]
        [ProtoMember(53, Name = "compliance_status")]
        [Newtonsoft.Json.JsonProperty("compliance_status")]
        [System.Text.Json.Serialization.JsonPropertyName("compliance_status")]
        public SupportedDeviceComplianceStatus ComplianceStatus
        {
            get => this._ComplianceStatusField;
            set => this._ComplianceStatusField = Validator.ValidateAndReturn(this, "compliance_status", value, isNullable: false);
        }

        [Alias("server_features", IsNullable = true)]
        [ProtoMember(54, Name = "server_features")]
        [Newtonsoft.Json.JsonProperty("server_features")]
        [System.Text.Json.Serialization.JsonPropertyName("server_features")]
        public System.Collections.Generic.IList<V1.DeviceNs.ServerFeature>? ServerFeatures
        {
            get => this._ServerFeaturesField;
            set => this._ServerFeaturesField = Validator.ValidateAndReturn(this, "server_features", value, isNullable: true);
        }

        [Alias("books", IsNullable = true)]
        [ProtoMember(55, Name = "books")]
        [Newtonsoft.Json.JsonProperty("books")]
        [System.Text.Json.Serialization.JsonPropertyName("books")]
        public System.Collections.Generic.IList<V1.DeviceNs.Book>? Books
        {
            get => this._BooksField;
            set => this._BooksField = Validator.ValidateAndReturn(this, "books", value, isNullable: true);
        }

        [Alias("software_identifier", IsNullable = true)]
        [ProtoMember(56, Name = "software_identifier")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("software_identifier")]
        [System.Text.Json.Serialization.JsonPropertyName("software_identifier")]
        public string? SoftwareIdentifier
        {
            get => this._SoftwareIdentifierField;
            set => this._SoftwareIdentifierField = Validator.ValidateAndReturn(this, "software_identifier", value, isNullable: true);
        }

        [Alias("dep_token_source", IsNullable = true)]
        [ProtoMember(57, Name = "dep_token_source")]
        [Newtonsoft.Json.JsonProperty("dep_token_source")]
        [System.Text.Json.Serialization.JsonPropertyName("dep_token_source")]
        public SupportedDeviceDepTokenSource? DepTokenSource
        {
            get => this._DepTokenSourceField;
            set => this._DepTokenSourceField = Validator.ValidateAndReturn(this, "dep_token_source", value, isNullable: true);
        }

        [Alias("targeted_system_updates", IsNullable = true)]
        [ProtoMember(58, Name = "targeted_system_updates")]
        [Newtonsoft.Json.JsonProperty("targeted_system_updates")]
        [System.Text.Json.Serialization.JsonPropertyName("targeted_system_updates")]
        public System.Collections.Generic.IList<V1.DeviceNs.TargetedSystemUpdate>? TargetedSystemUpdates
        {
            get => this._TargetedSystemUpdatesField;
            set => this._TargetedSystemUpdatesField = Validator.ValidateAndReturn(this, "targeted_system_updates", value, isNullable: true);
        }

        [Alias("baselines", IsNullable = true)]
        [ProtoMember(59, Name = "baselines")]
        [Newtonsoft.Json.JsonProperty("baselines")]
        [System.Text.Json.Serialization.JsonPropertyName("baselines")]
        public System.Collections.Generic.IList<V1.DeviceNs.Baseline>? Baselines
        {
            get => this._BaselinesField;
            set => this._BaselinesField = Validator.ValidateAndReturn(this, "baselines", value, isNullable: true);
        }

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Version? UnifiedAgentVersion
        {
            get => this._UnifiedAgentVersionField;
            set => this._UnifiedAgentVersionField = Validator.ValidateAndReturn(this, "unified_agent_version", value, isNullable: true);
        }

        [Alias("unified_agent_version", IsNullable = true)]
        [ProtoMember(60, Name = "unified_agent_version")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("unified_agent_version")]
        [System.Text.Json.Serialization.JsonPropertyName("unified_agent_version")]
        public string? SerializedUnifiedAgentVersion
        {
            get => ConvertLogicalType.ToSerializedVersion(this.UnifiedAgentVersion);
            set => this.UnifiedAgentVersion = ConvertLogicalType.FromSerializedVersion(value);
        }

        [Alias("model_family_name", IsNullable = true)]
        [ProtoMember(61, Name = "model_family_name")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("model_family_name")]
        [System.Text.Json.Serialization.JsonPropertyName("model_family_name")]
        public string? ModelFamilyName
        {
            get => this._ModelFamilyNameField;
            set => this._ModelFamilyNameField = Validator.ValidateAndReturn(this, "model_family_name", value, isNullable: true);
        }

        [Alias("labels", IsNullable = true)]
        [ProtoMember(62, Name = "labels")]
        [Newtonsoft.Json.JsonProperty("labels")]
        [System.Text.Json.Serialization.JsonPropertyName("labels")]
        public V1.DeviceNs.Labels? Labels
        {
            get => this._LabelsField;
            set => this._LabelsField = Validator.ValidateAndReturn(this, "labels", value, isNullable: true);
        }

        [Alias("vulnerability_criticality", IsNullable = true)]
        [ProtoMember(63, Name = "vulnerability_criticality")]
        [NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("vulnerability_criticality")]
        [System.Text.Json.Serialization.JsonPropertyName("vulnerability_criticality")]
        public string? VulnerabilityCriticality
        {
            get => this._VulnerabilityCriticalityField;
            set => this._VulnerabilityCriticalityField = Validator.ValidateAndReturn(this, "vulnerability_criticality", value, isNullable: true);
        }

        [Alias("vulnerability_criticality_provider", IsNullable = true)]
        [ProtoMember(64, Name = "vulnerability_criticality_provider")]
        [Newtonsoft.Json.JsonProperty("vulnerability_criticality_provider")]
        [System.Text.Json.Serialization.JsonPropertyName("vulnerability_criticality_provider")]
        public V1.EntityNs.SupportedVulnerabilityProvider? VulnerabilityCriticalityProvider
        {
            get => this._VulnerabilityCriticalityProviderField;
            set => this._VulnerabilityCriticalityProviderField = Validator.ValidateAndReturn(this, "vulnerability_criticality_provider", value, isNullable: true);
        }

        [Alias("delivery_stage", IsNullable = true)]
        [ProtoMember(65, Name = "delivery_stage")]
        [Newtonsoft.Json.JsonProperty("delivery_stage")]
        [System.Text.Json.Serialization.JsonPropertyName("delivery_stage")]
        public DeviceDeliveryStage? DeliveryStage
        {
            get => this._DeliveryStageField;
            set => this._DeliveryStageField = Validator.ValidateAndReturn(this, "delivery_stage", value, isNullable: true);
        }

        [Alias("services", IsNullable = true)]
        [ProtoMember(66, Name = "services")]
        [Newtonsoft.Json.JsonProperty("services")]
        [System.Text.Json.Serialization.JsonPropertyName("services")]
        public System.Collections.Generic.IList<V1.DeviceNs.Service>? Services
        {
            get => this._ServicesField;
            set => this._ServicesField = Validator.ValidateAndReturn(this, "services", value, isNullable: true);
        }

        [Alias("local_users", IsNullable = true)]
        [ProtoMember(67, Name = "local_users")]
        [Newtonsoft.Json.JsonProperty("local_users")]
        [System.Text.Json.Serialization.JsonPropertyName("local_users")]
        public System.Collections.Generic.IList<V1.DeviceNs.LocalUser>? LocalUsers
        {
            get => this._LocalUsersField;
            set => this._LocalUsersField = Validator.ValidateAndReturn(this, "local_users", value, isNullable: true);
        }

        [Alias("local_groups", IsNullable = true)]
        [ProtoMember(68, Name = "local_groups")]
        [Newtonsoft.Json.JsonProperty("local_groups")]
        [System.Text.Json.Serialization.JsonPropertyName("local_groups")]
        public System.Collections.Generic.IList<V1.DeviceNs.LocalGroup>? LocalGroups
        {
            get => this._LocalGroupsField;
            set => this._LocalGroupsField = Validator.ValidateAndReturn(this, "local_groups", value, isNullable: true);
        }
        #endregion

        #region private fields

        private System.Guid _TenantUuidField;
        private System.Guid _UuidField;
        private V1.DeviceNs.SupportedChannelContext _ChannelContextField;
        private System.Guid _ChannelUuidField;
        private V1.EntityNs.Audit _AuditField;
        private SupportedDeviceFamily _FamilyField;
        private System.DateTimeOffset _LastSeenAtField;
        private System.Guid _OrganizationGroupUuidField;
        private SupportedDeviceOwnership _OwnershipField;
        private System.Collections.Generic.IList<System.Guid> _ParentOrganizationGroupUuidsField;
        private string _ReportedUdidField;
        private System.Collections.Generic.IList<System.Guid> _TagUuidsField;
        private V1.EntityNs.SupportedDeviceType _TypeField;
        private string? _AssetNumberField;
        private System.Guid? _EnrollmentUserUuidField;
        private string? _FriendlyNameField;
        private bool? _IsLostModeEnabledField;
        private string? _ModelNameField;
        private string? _ProductNameField;
        private string? _ReportedNameField;
        private System.Collections.Generic.IList<V1.DeviceNs.Application>? _ApplicationsField;
        private V1.DeviceNs.Bios? _BiosField;
        private V1.DeviceNs.CellInformation? _CellInformationField;
        private System.Collections.Generic.IList<V1.DeviceNs.Certificate>? _CertificatesField;
        private System.Collections.Generic.IList<V1.DeviceNs.CustomAttribute>? _CustomAttributesField;
        private V1.DeviceNs.Enrollment? _EnrollmentField;
        private bool? _IsSharedDeviceField;
        private V1.DeviceNs.Gps? _GpsField;
        private V1.DeviceNs.ManagementProvider? _ManagementProviderField;
        private V1.DeviceNs.Memory? _MemoryField;
        private V1.DeviceNs.Network? _NetworkField;
        private System.Collections.Generic.IList<V1.DeviceNs.OsUpdate>? _OsUpdatesField;
        private V1.DeviceNs.Power? _PowerField;
        private System.Collections.Generic.IList<V1.DeviceNs.Product>? _ProductsField;
        private System.Collections.Generic.IList<V1.DeviceNs.Profile>? _ProfilesField;
        private V1.DeviceNs.Security? _SecurityField;
        private System.Collections.Generic.IList<V1.DeviceNs.Sensor>? _SensorsField;
        private V1.DeviceNs.System? _SystemField;
        private string? _TimeZoneField;
        private System.Collections.Generic.IList<V1.DeviceNs.TrustPolicy>? _TrustPoliciesField;
        private System.Collections.Generic.IList<V1.DeviceNs.Workflow>? _WorkflowsField;
        private System.Collections.Generic.IList<V1.DeviceNs.WorkflowStep>? _WorkflowStepsField;
        private V1.DeviceNs.HealthAttestation? _HealthAttestationField;
        private System.Collections.Generic.IList<V1.DeviceNs.FileAction>? _FileActionsField;
        private System.Collections.Generic.IList<V1.DeviceNs.ContentStatus>? _ContentStatusField;
        private V1.DeviceNs.Activity? _ActivityField;
        private System.Collections.Generic.IList<V1.DeviceNs.EventAction>? _EventActionsField;
        private System.Collections.Generic.IList<V1.DeviceNs.Asset>? _AssetsField;
        private SupportedDeviceCategoryName? _DeviceCategoryNameField;
        private bool? _IsUserEnrolledField;
        private V1.DeviceNs.ContentCompliance? _ContentComplianceField;
        private System.Guid? _CustomerUuidField;
        private SupportedDeviceComplianceStatus _ComplianceStatusField;
        private System.Collections.Generic.IList<V1.DeviceNs.ServerFeature>? _ServerFeaturesField;
        private System.Collections.Generic.IList<V1.DeviceNs.Book>? _BooksField;
        private string? _SoftwareIdentifierField;
        private SupportedDeviceDepTokenSource? _DepTokenSourceField;
        private System.Collections.Generic.IList<V1.DeviceNs.TargetedSystemUpdate>? _TargetedSystemUpdatesField;
        private System.Collections.Generic.IList<V1.DeviceNs.Baseline>? _BaselinesField;
        private System.Version? _UnifiedAgentVersionField;
        private string? _ModelFamilyNameField;
        private V1.DeviceNs.Labels? _LabelsField;
        private string? _VulnerabilityCriticalityField;
        private V1.EntityNs.SupportedVulnerabilityProvider? _VulnerabilityCriticalityProviderField;
        private DeviceDeliveryStage? _DeliveryStageField;
        private System.Collections.Generic.IList<V1.DeviceNs.Service>? _ServicesField;
        private System.Collections.Generic.IList<V1.DeviceNs.LocalUser>? _LocalUsersField;
        private System.Collections.Generic.IList<V1.DeviceNs.LocalGroup>? _LocalGroupsField;
        #endregion
    }
}
