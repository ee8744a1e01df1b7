/*
 * Holds one device enrollment record of seventeen fields and exposes it under the same snake_case
 * names to Newtonsoft.Json, System.Text.Json and protobuf-net (protobuf members 1 to 17). Every
 * property setter passes the incoming value, the schema field name and a nullability flag to
 * Validator.ValidateAndReturn and stores whatever that call returns. Timestamps and UUIDs are kept
 * as typed nullable values that both JSON serializers ignore. Matching string properties convert
 * them through ConvertLogicalType, and those strings are what the serializers read and write.
 * Equality and hashing treat two instances as equal when all seventeen property values match, not
 * when they are the same object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    /// <summary>
    /// Class representing Avro schema 'device_ns.enrollment'
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.enrollment", SchemaUri = "avro://device_ns/enrollment")]
    [global::ProtoBuf.ProtoContract(Name = @"DeviceEnrollment", Origin = @"device_ns.enrollment.proto", UseProtoMembersOnly = true)]
    public sealed class Enrollment : global::System.IEquatable<Enrollment>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        /// <summary>
        /// Backing fields are assigned only inside the validating setters. A new instance starts
        /// with language defaults: the two non-nullable enums begin at their zero value and every
        /// other field begins as null.
        /// </summary>
        private SupportedEnrollmentManagedBy _ManagedByField;
        private global::System.Nullable<SupportedEnrollmentMode> _ModeField;
        private SupportedEnrollmentStatus _StatusField;
        private global::System.Nullable<SupportedEnrollmentTarget> _TargetField;
        private global::System.Nullable<global::System.DateTimeOffset> _EnrolledAtField;
        private string _CategoryField;
        private string _TypeField;
        private global::System.Nullable<bool> _IsFirmwarePasswordEnabledField;
        private global::System.Nullable<bool> _IsMdmManagedField;
        private global::System.Nullable<global::System.DateTimeOffset> _UnenrolledAtField;
        private global::System.Nullable<bool> _UserApprovedField;
        private global::System.Nullable<bool> _IsCheckedOutField;
        private global::System.Nullable<global::System.Guid> _LastCheckoutEnrollmentUserUuidField;
        private global::System.Nullable<global::System.Guid> _StagingUserUuidField;
        private global::System.Nullable<global::System.DateTimeOffset> _LastCheckoutAtField;
        private global::System.Nullable<global::System.DateTimeOffset> _LastCheckinAtField;
        private global::System.Nullable<bool> _IsAadEnrolledField;

        /// <summary>
        /// Required field: the attribute and the setter both mark it non-nullable, and it is
        /// protobuf member 1. Because the type is a plain enum, the property can never hold null.
        /// </summary>
        [Alias("managed_by", IsNullable = false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("managed_by")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("managed_by")]
        [global::ProtoBuf.ProtoMember((int)1, Name = @"managed_by")]
        public SupportedEnrollmentManagedBy ManagedBy
        {
            get
            {
                return _ManagedByField;
            }
            set
            {
                // The stored value is the return of ValidateAndReturn, not value itself. The
                // schema name "managed_by" and isNullable: false tell the validator which field
                // and rule apply. The same pattern repeats in every setter below.
                _ManagedByField = Validator.ValidateAndReturn<Enrollment, SupportedEnrollmentManagedBy>(this, @"managed_by", value, isNullable: false);
            }
        }

        /// <summary>
        /// Optional enum: null means no mode was given. Required.Default lets Newtonsoft accept
        /// JSON where the property is absent.
        /// </summary>
        [Alias("mode", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("mode", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("mode")]
        [global::ProtoBuf.ProtoMember((int)2, Name = @"mode")]
        public global::System.Nullable<SupportedEnrollmentMode> Mode
        {
            get
            {
                return _ModeField;
            }
            set
            {
                _ModeField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<SupportedEnrollmentMode>>(this, @"mode", value, isNullable: true);
            }
        }

        /// <summary>
        /// Second required enum, protobuf member 3. It is validated with isNullable: false just
        /// like ManagedBy.
        /// </summary>
        [Alias("status", IsNullable = false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("status")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("status")]
        [global::ProtoBuf.ProtoMember((int)3, Name = @"status")]
        public SupportedEnrollmentStatus Status
        {
            get
            {
                return _StatusField;
            }
            set
            {
                _StatusField = Validator.ValidateAndReturn<Enrollment, SupportedEnrollmentStatus>(this, @"status", value, isNullable: false);
            }
        }

        /// <summary>
        /// Optional enum, protobuf member 4. A null value is passed to the validator with
        /// isNullable: true.
        /// </summary>
        [Alias("target", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("target", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("target")]
        [global::ProtoBuf.ProtoMember((int)4, Name = @"target")]
        public global::System.Nullable<SupportedEnrollmentTarget> Target
        {
            get
            {
                return _TargetField;
            }
            set
            {
                _TargetField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<SupportedEnrollmentTarget>>(this, @"target", value, isNullable: true);
            }
        }

        /// <summary>
        /// Typed timestamp that neither JSON serializer touches, and it has no ProtoMember. Its
        /// wire form lives only in SerializedEnrolledAt, so code that only serializes never reads
        /// this property directly.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> EnrolledAt
        {
            get
            {
                return _EnrolledAtField;
            }
            set
            {
                // The validator is given the schema name "enrolled_at", the same name the string
                // twin uses on the wire. Errors from either path are therefore filed under one
                // field.
                _EnrolledAtField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<global::System.DateTimeOffset>>(this, @"enrolled_at", value, isNullable: true);
            }
        }
        /// <summary>
        /// Wire form of EnrolledAt. The getter formats the typed value as an ISO 8601 UTC string
        /// through ConvertLogicalType. The setter parses the string back and assigns it through
        /// EnrolledAt, so deserialized input also passes through validation. NullWrappedValue lets
        /// protobuf-net carry a null for member 5.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("enrolled_at", Required = global::Newtonsoft.Json.Required.Default)]
        [global::ProtoBuf.ProtoMember((int)5, Name = @"enrolled_at")]
        [Alias("enrolled_at", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("enrolled_at")]
        [global::ProtoBuf.NullWrappedValue]
        public string SerializedEnrolledAt
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.EnrolledAt);
            }
            set
            {
                // Assigning to the property rather than to _EnrolledAtField is what routes parsed
                // input through the validator.
                this.EnrolledAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        /// <summary>
        /// Free-text optional string, protobuf member 6. Null and an empty string are distinct
        /// values here and are compared as different by Equals.
        /// </summary>
        [Alias("category", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("category", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("category")]
        [global::ProtoBuf.ProtoMember((int)6, Name = @"category")]
        [global::ProtoBuf.NullWrappedValue]
        public string Category
        {
            get
            {
                return _CategoryField;
            }
            set
            {
                _CategoryField = Validator.ValidateAndReturn<Enrollment, string>(this, @"category", value, isNullable: true);
            }
        }

        /// <summary>
        /// Optional string, protobuf member 7. The property is named Type; inside this class,
        /// System.Type must be written with its namespace to avoid the clash.
        /// </summary>
        [Alias("type", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("type", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("type")]
        [global::ProtoBuf.ProtoMember((int)7, Name = @"type")]
        [global::ProtoBuf.NullWrappedValue]
        public string Type
        {
            get
            {
                return _TypeField;
            }
            set
            {
                _TypeField = Validator.ValidateAndReturn<Enrollment, string>(this, @"type", value, isNullable: true);
            }
        }

        /// <summary>
        /// Nullable bool with three states: true, false, or null for not reported. NullWrappedValue
        /// keeps null distinct from false on the protobuf wire.
        /// </summary>
        [Alias("is_firmware_password_enabled", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_firmware_password_enabled", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_firmware_password_enabled")]
        [global::ProtoBuf.ProtoMember((int)8, Name = @"is_firmware_password_enabled")]
        [global::ProtoBuf.NullWrappedValue]
        public global::System.Nullable<bool> IsFirmwarePasswordEnabled
        {
            get
            {
                return _IsFirmwarePasswordEnabledField;
            }
            set
            {
                _IsFirmwarePasswordEnabledField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<bool>>(this, @"is_firmware_password_enabled", value, isNullable: true);
            }
        }

        /// <summary>
        /// Three-state flag, protobuf member 9. Validated the same way as the other nullable bools.
        /// </summary>
        [Alias("is_mdm_managed", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_mdm_managed", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_mdm_managed")]
        [global::ProtoBuf.ProtoMember((int)9, Name = @"is_mdm_managed")]
        [global::ProtoBuf.NullWrappedValue]
        public global::System.Nullable<bool> IsMdmManaged
        {
            get
            {
                return _IsMdmManagedField;
            }
            set
            {
                _IsMdmManagedField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<bool>>(this, @"is_mdm_managed", value, isNullable: true);
            }
        }

        /// <summary>
        /// Typed timestamp, hidden from JSON and protobuf like EnrolledAt. SerializedUnenrolledAt,
        /// member 10, carries it.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> UnenrolledAt
        {
            get
            {
                return _UnenrolledAtField;
            }
            set
            {
                _UnenrolledAtField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<global::System.DateTimeOffset>>(this, @"unenrolled_at", value, isNullable: true);
            }
        }
        /// <summary>
        /// String twin of UnenrolledAt. Conversion uses the same ISO 8601 UTC helpers as
        /// SerializedEnrolledAt, and the setter writes through UnenrolledAt so validation runs.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("unenrolled_at", Required = global::Newtonsoft.Json.Required.Default)]
        [global::ProtoBuf.ProtoMember((int)10, Name = @"unenrolled_at")]
        [Alias("unenrolled_at", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("unenrolled_at")]
        [global::ProtoBuf.NullWrappedValue]
        public string SerializedUnenrolledAt
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.UnenrolledAt);
            }
            set
            {
                this.UnenrolledAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        /// <summary>
        /// Three-state flag, protobuf member 11.
        /// </summary>
        [Alias("user_approved", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("user_approved", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("user_approved")]
        [global::ProtoBuf.ProtoMember((int)11, Name = @"user_approved")]
        [global::ProtoBuf.NullWrappedValue]
        public global::System.Nullable<bool> UserApproved
        {
            get
            {
                return _UserApprovedField;
            }
            set
            {
                _UserApprovedField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<bool>>(this, @"user_approved", value, isNullable: true);
            }
        }

        /// <summary>
        /// Three-state flag, protobuf member 12. It is stored independently of the checkout fields
        /// below; nothing here keeps them consistent with each other.
        /// </summary>
        [Alias("is_checked_out", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_checked_out", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_checked_out")]
        [global::ProtoBuf.ProtoMember((int)12, Name = @"is_checked_out")]
        [global::ProtoBuf.NullWrappedValue]
        public global::System.Nullable<bool> IsCheckedOut
        {
            get
            {
                return _IsCheckedOutField;
            }
            set
            {
                _IsCheckedOutField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<bool>>(this, @"is_checked_out", value, isNullable: true);
            }
        }

        /// <summary>
        /// Typed Guid, ignored by both JSON serializers. SerializedLastCheckoutEnrollmentUserUuid
        /// exposes it as protobuf member 13.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.Guid> LastCheckoutEnrollmentUserUuid
        {
            get
            {
                return _LastCheckoutEnrollmentUserUuidField;
            }
            set
            {
                _LastCheckoutEnrollmentUserUuidField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<global::System.Guid>>(this, @"last_checkout_enrollment_user_uuid", value, isNullable: true);
            }
        }
        /// <summary>
        /// Wire form of the Guid. The getter formats it with ConvertLogicalType.ToSerializedUuid.
        /// The setter parses with FromSerializedUuid and assigns through the typed property so the
        /// value is validated under "last_checkout_enrollment_user_uuid".
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("last_checkout_enrollment_user_uuid", Required = global::Newtonsoft.Json.Required.Default)]
        [global::ProtoBuf.ProtoMember((int)13, Name = @"last_checkout_enrollment_user_uuid")]
        [Alias("last_checkout_enrollment_user_uuid", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_checkout_enrollment_user_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        public string SerializedLastCheckoutEnrollmentUserUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.LastCheckoutEnrollmentUserUuid);
            }
            set
            {
                this.LastCheckoutEnrollmentUserUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        /// <summary>
        /// Typed Guid, handled exactly like LastCheckoutEnrollmentUserUuid. Its wire form is
        /// protobuf member 14.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.Guid> StagingUserUuid
        {
            get
            {
                return _StagingUserUuidField;
            }
            set
            {
                _StagingUserUuidField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<global::System.Guid>>(this, @"staging_user_uuid", value, isNullable: true);
            }
        }
        /// <summary>
        /// String twin of StagingUserUuid. Reading and writing this property converts on every
        /// call; nothing is cached.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("staging_user_uuid", Required = global::Newtonsoft.Json.Required.Default)]
        [global::ProtoBuf.ProtoMember((int)14, Name = @"staging_user_uuid")]
        [Alias("staging_user_uuid", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("staging_user_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        public string SerializedStagingUserUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.StagingUserUuid);
            }
            set
            {
                this.StagingUserUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        /// <summary>
        /// Typed timestamp whose wire form is SerializedLastCheckoutAt, protobuf member 15.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> LastCheckoutAt
        {
            get
            {
                return _LastCheckoutAtField;
            }
            set
            {
                _LastCheckoutAtField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<global::System.DateTimeOffset>>(this, @"last_checkout_at", value, isNullable: true);
            }
        }
        /// <summary>
        /// Converts LastCheckoutAt to and from an ISO 8601 UTC string. Writing goes through the
        /// typed property's validating setter.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("last_checkout_at", Required = global::Newtonsoft.Json.Required.Default)]
        [global::ProtoBuf.ProtoMember((int)15, Name = @"last_checkout_at")]
        [Alias("last_checkout_at", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_checkout_at")]
        [global::ProtoBuf.NullWrappedValue]
        public string SerializedLastCheckoutAt
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.LastCheckoutAt);
            }
            set
            {
                this.LastCheckoutAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        /// <summary>
        /// Typed timestamp whose wire form is SerializedLastCheckinAt, protobuf member 16.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> LastCheckinAt
        {
            get
            {
                return _LastCheckinAtField;
            }
            set
            {
                _LastCheckinAtField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<global::System.DateTimeOffset>>(this, @"last_checkin_at", value, isNullable: true);
            }
        }
        /// <summary>
        /// Last string twin, protobuf member 16. It uses the same ISO 8601 UTC conversion and
        /// write-through as the other timestamps.
        /// </summary>
        [global::Newtonsoft.Json.JsonProperty("last_checkin_at", Required = global::Newtonsoft.Json.Required.Default)]
        [global::ProtoBuf.ProtoMember((int)16, Name = @"last_checkin_at")]
        [Alias("last_checkin_at", IsNullable = true)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_checkin_at")]
        [global::ProtoBuf.NullWrappedValue]
        public string SerializedLastCheckinAt
        {
            get
            {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.LastCheckinAt);
            }
            set
            {
                this.LastCheckinAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }
        /// <summary>
        /// Three-state flag and the last field, protobuf member 17. Any new field needs its own
        /// ProtoMember number and an entry in both GetUniqueKeys and SetUniqueKeys.
        /// </summary>
        [Alias("is_aad_enrolled", IsNullable = true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_aad_enrolled", Required = global::Newtonsoft.Json.Required.Default)]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_aad_enrolled")]
        [global::ProtoBuf.ProtoMember((int)17, Name = @"is_aad_enrolled")]
        [global::ProtoBuf.NullWrappedValue]
        public global::System.Nullable<bool> IsAadEnrolled
        {
            get
            {
                return _IsAadEnrolledField;
            }
            set
            {
                _IsAadEnrolledField = Validator.ValidateAndReturn<Enrollment, global::System.Nullable<bool>>(this, @"is_aad_enrolled", value, isNullable: true);
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it is reachable only by casting to
        /// IValidatableInternal. The dictionary is created once per instance and the property has
        /// no setter, so the same map object lasts for the instance's lifetime.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// The static object.Equals handles nulls first: two nulls compare equal, and exactly one
        /// null compares unequal. Only then does it call the virtual Equals, which reaches
        /// Equals(Enrollment).
        /// </summary>
        public static bool operator ==(Enrollment left, Enrollment right) => Equals(left, right);

        public static bool operator !=(Enrollment left, Enrollment right) => !Equals(left, right);

        /// <summary>
        /// Builds an anonymous object of all seventeen values on each side and compares them. The
        /// compiler-generated equality checks each member with its default comparer, so strings are
        /// compared ordinally. For example, Category "A" versus "a" makes two otherwise identical
        /// records unequal, while two records whose only set field is the same Status compare
        /// equal.
        /// </summary>
        public bool Equals(Enrollment other) =>
            !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <summary>
        /// The as cast yields null for any other type, so comparing with a non-Enrollment returns
        /// false instead of throwing.
        /// </summary>
        public override bool Equals(object obj) => Equals(obj as Enrollment);

        /// <summary>
        /// The hash is built from the same anonymous object as Equals, so equal records always hash
        /// alike. Changing any property changes the hash, so an instance must not be modified while
        /// it is a key in a hash-based collection.
        /// </summary>
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Explicit interface method: it passes this instance, null and the caller's groupName to
        /// Validator.ConvertErrorMap and returns the resulting immutable map.
        /// </summary>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<Enrollment>(this, null, groupName);

        /// <summary>
        /// Property order here fixes the anonymous type's member order. Both sides of Equals are
        /// built by this same expression, so they are always the same anonymous type.
        /// </summary>
        private object GetUniqueKeys() =>
            new
            {
                this.ManagedBy,
                this.Mode,
                this.Status,
                this.Target,
                this.EnrolledAt,
                this.Category,
                this.Type,
                this.IsFirmwarePasswordEnabled,
                this.IsMdmManaged,
                this.UnenrolledAt,
                this.UserApproved,
                this.IsCheckedOut,
                this.LastCheckoutEnrollmentUserUuid,
                this.StagingUserUuid,
                this.LastCheckoutAt,
                this.LastCheckinAt,
                this.IsAadEnrolled,
            };

        /// <summary>
        /// Copies values from any object whose members carry these seventeen names, bound at run
        /// time through dynamic. Each assignment goes through the validating setter. A missing
        /// member or a value that cannot convert to the property's type throws when that line runs,
        /// and the fields assigned before it keep their new values.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            ManagedBy = value.ManagedBy;
            Mode = value.Mode;
            Status = value.Status;
            // Typed properties are assigned here, not the Serialized string twins. The source must
            // therefore supply Guid and DateTimeOffset values, as GetUniqueKeys produces, rather
            // than strings.
            Target = value.Target;
            EnrolledAt = value.EnrolledAt;
            Category = value.Category;
            Type = value.Type;
            IsFirmwarePasswordEnabled = value.IsFirmwarePasswordEnabled;
            IsMdmManaged = value.IsMdmManaged;
            UnenrolledAt = value.UnenrolledAt;
            UserApproved = value.UserApproved;
            IsCheckedOut = value.IsCheckedOut;
            LastCheckoutEnrollmentUserUuid = value.LastCheckoutEnrollmentUserUuid;
            StagingUserUuid = value.StagingUserUuid;
            LastCheckoutAt = value.LastCheckoutAt;
            LastCheckinAt = value.LastCheckinAt;
            // The assignments follow the same order as GetUniqueKeys. Passing the result of
            // GetUniqueKeys from another instance copies all seventeen values.
            IsAadEnrolled = value.IsAadEnrolled;
        }
    }
}
