/* This file is generated from device_ns.asset.avsc, device_ns.baseline.avsc, device_ns.book.avsc, device_ns.cell_information.avsc, device_ns.certificate.avsc, device_ns.supported_channel_context.avsc, device_ns.application.avsc, device_ns.content_status.avsc, device_ns.profile.avsc, device_ns.trust_policy.avsc, device_ns.enrollment.avsc*/

#pragma warning disable CS0612
#pragma warning disable CS8612
#pragma warning disable CS1591
#pragma warning disable CS8618
#pragma warning disable CS0109
#pragma warning disable CS0105

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    /// <summary>
    /// Declares the enumerations that the device schemas use for statuses, contexts and enrollment
    /// kinds, each mapped to three wire formats at once. protobuf-net serializes a member as its
    /// integer value under the prefixed ProtoEnum name, while Newtonsoft.Json and System.Text.Json
    /// write the C# member name as a string through their string enum converters. Each member's
    /// number, C# name and ProtoEnum name therefore form a contract with data already written, so
    /// renumbering or renaming a member breaks reading stored protobuf or JSON respectively. In
    /// every enum here the zero member is UNKNOWN, or NONE for SupportedEnrollmentMode, so that
    /// member is also what default(T) and an unset field hold.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedBaselineInstallationStatus", Origin = @"device_ns.baseline.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedBaselineInstallationStatus
    {

        /// <summary>
        /// Zero is the C# default, so an instance whose status was never assigned reports UNKNOWN
        /// rather than a real installation state; code that branches on status should treat this
        /// member as "no information".
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BASELINE_INSTALLATION_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        /// <summary>
        /// The ProtoEnum names repeat the full DEVICE_NS_SUPPORTED_BASELINE_INSTALLATION_STATUS
        /// prefix because protobuf enum values share one scope per package, and several enums here
        /// reuse UNKNOWN, FAILED or PENDING_REBOOT.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BASELINE_INSTALLATION_STATUS_CONFIRMED_INSTALL")]
        CONFIRMED_INSTALL = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BASELINE_INSTALLATION_STATUS_FAILED_INSTALL")]
        FAILED_INSTALL = 2,

        /// <summary>
        /// Both pending members are distinct values, so a consumer checking for "still pending"
        /// must test PENDING_LOGOUT (3) and PENDING_REBOOT (4) separately; no range or flag groups
        /// them.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BASELINE_INSTALLATION_STATUS_PENDING_LOGOUT")]
        PENDING_LOGOUT = 3,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BASELINE_INSTALLATION_STATUS_PENDING_REBOOT")]
        PENDING_REBOOT = 4,
    }

    /// <summary>
    /// Book statuses are the largest set here, thirty-seven members numbered 0 to 36 with no gaps.
    /// After UNKNOWN the numbers follow the alphabetical order of the names, so numeric order says
    /// nothing about how far a book has progressed, and a new status belongs at the next free
    /// number rather than in its alphabetical slot, which would renumber every later member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedBookStatus", Origin = @"device_ns.book.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedBookStatus
    {

        /// <summary>
        /// Default value for an unset book status, written to JSON as "UNKNOWN" and on the protobuf
        /// wire as 0.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        /// <summary>
        /// Value 1 only because CHECKING sorts first alphabetically; comparisons such as status
        /// &gt; CHECKING_DEVICE_ELIGIBILITY do not express a later stage.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_CHECKING_DEVICE_ELIGIBILITY")]
        CHECKING_DEVICE_ELIGIBILITY = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_COMMAND_ACKNOWLEDGED")]
        COMMAND_ACKNOWLEDGED = 2,

        /// <summary>
        /// COMMAND_FAILED (3), DOWNLOAD_FAILED (6), EXECUTION_FAILED (8), FAILED (9) and
        /// FINAL_DETECTION_FAILED (10) are separate members, so a general failure test has to list
        /// each of them.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_COMMAND_FAILED")]
        COMMAND_FAILED = 3,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_CRITERIA_MISSING")]
        CRITERIA_MISSING = 4,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_DEVICE_ELIGIBILITY_CHECK_FAILED")]
        DEVICE_ELIGIBILITY_CHECK_FAILED = 5,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_DOWNLOAD_FAILED")]
        DOWNLOAD_FAILED = 6,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_DOWNLOAD_IN_PROGRESS")]
        DOWNLOAD_IN_PROGRESS = 7,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_EXECUTION_FAILED")]
        EXECUTION_FAILED = 8,

        /// <summary>
        /// The plain FAILED member here is 9, while FAILED in
        /// SupportedDeviceAssetInstallationStatus and SupportedDeviceProfileInstallationStatus is
        /// 2; same JSON string, different protobuf integer.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_FAILED")]
        FAILED = 9,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_FINAL_DETECTION_FAILED")]
        FINAL_DETECTION_FAILED = 10,

        /// <summary>
        /// INSTALLING is numbered before INSTALL_COMMAND_DISPATCHED because in ordinal ordering the
        /// letter N sorts before the underscore, which is the ordering these numbers follow.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_INSTALLING")]
        INSTALLING = 11,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_INSTALL_COMMAND_DISPATCHED")]
        INSTALL_COMMAND_DISPATCHED = 12,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_INSTALL_COMMAND_READY_FOR_DEVICE")]
        INSTALL_COMMAND_READY_FOR_DEVICE = 13,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_LICENSE_NOT_AVAILABLE")]
        LICENSE_NOT_AVAILABLE = 14,

        /// <summary>
        /// MANAGED (15), MANAGED_BUT_UNINSTALLED (16) and MANAGEMENT_REJECTED (17) share a prefix
        /// but are unrelated values; a check using StartsWith("MANAGED") on the JSON string would
        /// also match 16.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_MANAGED")]
        MANAGED = 15,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_MANAGED_BUT_UNINSTALLED")]
        MANAGED_BUT_UNINSTALLED = 16,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_MANAGEMENT_REJECTED")]
        MANAGEMENT_REJECTED = 17,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_MDM_REMOVED")]
        MDM_REMOVED = 18,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_NEEDS_REDEMPTION")]
        NEEDS_REDEMPTION = 19,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PARTIALLY_INSTALLED")]
        PARTIALLY_INSTALLED = 20,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PENDING_APPROVAL")]
        PENDING_APPROVAL = 21,

        /// <summary>
        /// This PENDING_REBOOT is 22, while the member of the same name in
        /// SupportedBaselineInstallationStatus is 4, so converting between the two enums must go
        /// through the name, not through an integer cast.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PENDING_REBOOT")]
        PENDING_REBOOT = 22,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PENDING_RELEASE")]
        PENDING_RELEASE = 23,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PENDING_REMOVAL")]
        PENDING_REMOVAL = 24,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PROMPTING")]
        PROMPTING = 25,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PROMPTING_FOR_LOGIN")]
        PROMPTING_FOR_LOGIN = 26,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_PROMPTING_FOR_MANAGEMENT")]
        PROMPTING_FOR_MANAGEMENT = 27,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_QUEUED")]
        QUEUED = 28,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_REDEEMING")]
        REDEEMING = 29,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_REJECTED")]
        REJECTED = 30,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_REQUEST_ERROR")]
        REQUEST_ERROR = 31,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_REQUEST_EXPIRED")]
        REQUEST_EXPIRED = 32,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_REQUEST_REJECTED")]
        REQUEST_REJECTED = 33,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_UPDATING")]
        UPDATING = 34,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_USER_INSTALLED")]
        USER_INSTALLED = 35,

        /// <summary>
        /// Highest book status at 36; a stored integer above this reads back as an undefined enum
        /// value, which both JSON converters write as a number instead of a name.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BOOK_STATUS_USER_REJECTED")]
        USER_REJECTED = 36,
    }

    /// <summary>
    /// Branch cache states form a three-step scale after UNKNOWN: off, on without peers, on with
    /// peers, numbered 1 to 3.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedBranchCacheEnablementStatus", Origin = @"device_ns.application.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedBranchCacheEnablementStatus
    {

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BRANCH_CACHE_ENABLEMENT_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        /// <summary>
        /// A value of 1 means the feature is reported off, unlike UNKNOWN (0), which means nothing
        /// was reported; callers should not fold the two together.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BRANCH_CACHE_ENABLEMENT_STATUS_DISABLED")]
        DISABLED = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BRANCH_CACHE_ENABLEMENT_STATUS_ENABLED_NO_PEERS")]
        ENABLED_NO_PEERS = 2,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_BRANCH_CACHE_ENABLEMENT_STATUS_ENABLED_WITH_PEERS")]
        ENABLED_WITH_PEERS = 3,
    }

    /// <summary>
    /// SIM kinds split on two axes, managed versus unmanaged and embedded versus physical, but only
    /// three of the four combinations exist; there is no managed physical SIM member.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedCellInformationSimType", Origin = @"device_ns.cell_information.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedCellInformationSimType
    {

        /// <summary>
        /// Zero default for a SIM type that was not reported.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CELL_INFORMATION_SIM_TYPE_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CELL_INFORMATION_SIM_TYPE_MANAGED_ESIM")]
        MANAGED_ESIM = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CELL_INFORMATION_SIM_TYPE_UNMANAGED_ESIM")]
        UNMANAGED_ESIM = 2,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CELL_INFORMATION_SIM_TYPE_UNMANAGED_SIM")]
        UNMANAGED_SIM = 3,
    }

    /// <summary>
    /// Certificate contexts number USER as 1 and DEVICE as 2, the reverse of
    /// SupportedChannelContext, SupportedDeviceAssetContext and SupportedDeviceProfileContext.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedCertificateContext", Origin = @"device_ns.certificate.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedCertificateContext
    {

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_CONTEXT_UNKNOWN")]
        UNKNOWN = 0,

        /// <summary>
        /// Example of the mismatch: casting SupportedCertificateContext.USER (1) to
        /// SupportedChannelContext yields DEVICE, whereas parsing its name "USER" yields
        /// SupportedChannelContext.USER (2).
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_CONTEXT_USER")]
        USER = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_CONTEXT_DEVICE")]
        DEVICE = 2,

        /// <summary>
        /// APP (3) has no counterpart in the other context enums, so a name-based conversion from
        /// this enum to them fails for this member and needs its own handling.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_CONTEXT_APP")]
        APP = 3,
    }

    /// <summary>
    /// Certificate states numbered 1 to 7 in alphabetical order of their names after UNKNOWN, so
    /// the three revocation members sit together at 5 to 7 only by name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedCertificateStatus", Origin = @"device_ns.certificate.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedCertificateStatus
    {

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_ACTIVE")]
        ACTIVE = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_NOT_IN_USE")]
        NOT_IN_USE = 2,

        /// <summary>
        /// NOT_REPORTED (3) is a real reported state separate from UNKNOWN (0); the zero member is
        /// what an unset field holds, while this one is a value the data actually carries.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_NOT_REPORTED")]
        NOT_REPORTED = 3,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_PENDING_INSTALL")]
        PENDING_INSTALL = 4,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_REVOKED")]
        REVOKED = 5,

        /// <summary>
        /// REVOKED sorts before REVOKE_ERROR and REVOKE_PENDING because D precedes the underscore
        /// in ordinal ordering, giving 5, 6 and 7.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_REVOKE_ERROR")]
        REVOKE_ERROR = 6,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CERTIFICATE_STATUS_REVOKE_PENDING")]
        REVOKE_PENDING = 7,
    }

    /// <summary>
    /// Channel context is the only enum in this set that carries the Alias attribute with a
    /// SchemaUri, tying it to its own schema entry rather than only to a record's schema.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("device_ns.supported_channel_context", SchemaUri = "avro://device_ns/supported_channel_context")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedChannelContext", Origin = @"device_ns.supported_channel_context.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedChannelContext
    {

        /// <summary>
        /// Zero default for a channel context that was not set.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CHANNEL_CONTEXT_UNKNOWN")]
        UNKNOWN = 0,

        /// <summary>
        /// DEVICE is 1 and USER is 2 here, matching the asset and profile context enums but not
        /// SupportedCertificateContext.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CHANNEL_CONTEXT_DEVICE")]
        DEVICE = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CHANNEL_CONTEXT_USER")]
        USER = 2,
    }

    /// <summary>
    /// Compliance has exactly two known states besides UNKNOWN, so a check for COMPLIANT alone
    /// treats UNKNOWN the same as NON_COMPLIANT.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedComplianceStatus", Origin = @"device_ns.trust_policy.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedComplianceStatus
    {

        /// <summary>
        /// An unset compliance field holds this zero member, not COMPLIANT.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_COMPLIANCE_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_COMPLIANCE_STATUS_COMPLIANT")]
        COMPLIANT = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_COMPLIANCE_STATUS_NON_COMPLIANT")]
        NON_COMPLIANT = 2,
    }

    /// <summary>
    /// Content states: installed, uninstalled and viewed, numbered 1 to 3 in alphabetical order
    /// after UNKNOWN.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedContentStatus", Origin = @"device_ns.content_status.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedContentStatus
    {

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CONTENT_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CONTENT_STATUS_INSTALLED")]
        INSTALLED = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CONTENT_STATUS_UNINSTALLED")]
        UNINSTALLED = 2,

        /// <summary>
        /// VIEWED is a separate value, not a flag added to INSTALLED; the enum has no Flags
        /// attribute, so a content item holds one of these states at a time.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_CONTENT_STATUS_VIEWED")]
        VIEWED = 3,
    }

    /// <summary>
    /// Asset context with DEVICE as 1 and USER as 2, the same numbering as the channel and profile
    /// context enums.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedDeviceAssetContext", Origin = @"device_ns.asset.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedDeviceAssetContext
    {

        /// <summary>
        /// Zero default for an asset context that was not set.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_CONTEXT_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_CONTEXT_DEVICE")]
        DEVICE = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_CONTEXT_USER")]
        USER = 2,
    }

    /// <summary>
    /// Asset installation states, with INSTALLED (1), FAILED (2), IN_PROGRESS (3); unlike most
    /// enums here these are not in alphabetical order.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedDeviceAssetInstallationStatus", Origin = @"device_ns.asset.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedDeviceAssetInstallationStatus
    {

        /// <summary>
        /// Zero default meaning no installation state was reported for the asset.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_INSTALLATION_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_INSTALLATION_STATUS_INSTALLED")]
        INSTALLED = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_INSTALLATION_STATUS_FAILED")]
        FAILED = 2,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_ASSET_INSTALLATION_STATUS_IN_PROGRESS")]
        IN_PROGRESS = 3,
    }

    /// <summary>
    /// Profile context, numbered the same way as the asset context: DEVICE 1, USER 2.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedDeviceProfileContext", Origin = @"device_ns.profile.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedDeviceProfileContext
    {

        /// <summary>
        /// Zero default for a profile context that was not set.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_CONTEXT_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_CONTEXT_DEVICE")]
        DEVICE = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_CONTEXT_USER")]
        USER = 2,
    }

    /// <summary>
    /// Profile installation states share names and numbers with
    /// SupportedDeviceAssetInstallationStatus, yet they remain separate types with their own
    /// protobuf contract names.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedDeviceProfileInstallationStatus", Origin = @"device_ns.profile.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedDeviceProfileInstallationStatus
    {

        /// <summary>
        /// Zero default meaning no installation state was reported for the profile.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_INSTALLATION_STATUS_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_INSTALLATION_STATUS_INSTALLED")]
        INSTALLED = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_INSTALLATION_STATUS_FAILED")]
        FAILED = 2,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_DEVICE_PROFILE_INSTALLATION_STATUS_IN_PROGRESS")]
        IN_PROGRESS = 3,
    }

    /// <summary>
    /// Management channels of an enrollment, numbered 1 to 6 in alphabetical order after UNKNOWN,
    /// so VM_WORKSPACE (5) and WORKSPACE (6) are neighbours only by name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedEnrollmentManagedBy", Origin = @"device_ns.enrollment.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedEnrollmentManagedBy
    {

        /// <summary>
        /// Zero default for an enrollment whose managing channel is not known.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_UNKNOWN")]
        UNKNOWN = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_APP_CATALOG")]
        APP_CATALOG = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_APP_LEVEL")]
        APP_LEVEL = 2,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_MDM")]
        MDM = 3,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_OFFLINE")]
        OFFLINE = 4,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_VM_WORKSPACE")]
        VM_WORKSPACE = 5,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MANAGED_BY_WORKSPACE")]
        WORKSPACE = 6,
    }

    /// <summary>
    /// Enrollment modes, the only enum here whose zero member is NONE rather than UNKNOWN; an unset
    /// field therefore reads as NONE in JSON.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceSupportedEnrollmentMode", Origin = @"device_ns.enrollment.proto")]
    [global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
    [global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
    public enum SupportedEnrollmentMode
    {

        /// <summary>
        /// Because NONE is also the default, a field that was never set cannot be told apart from
        /// an explicit NONE once serialized.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_NONE")]
        NONE = 0,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_AOSP")]
        AOSP = 1,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_COPE")]
        COPE = 2,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_DEFAULT")]
        DEFAULT = 3,

        /// <summary>
        /// DEVICE_OWNER (4) and PROFILE_OWNER (7) are far apart only because the numbers follow
        /// name order.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_DEVICE_OWNER")]
        DEVICE_OWNER = 4,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_ENHANCED_WORK_PROFILE")]
        ENHANCED_WORK_PROFILE = 5,

        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_KNOX_PLAY_FOR_WORK")]
        KNOX_PLAY_FOR_WORK = 6,

        /// <summary>
        /// Highest enrollment mode at 7; a new mode should take 8 so existing stored numbers keep
        /// their meaning.
        /// </summary>
        [global::ProtoBuf.ProtoEnum(Name = @"DEVICE_NS_SUPPORTED_ENROLLMENT_MODE_PROFILE_OWNER")]
        PROFILE_OWNER = 7,
    }

}

#pragma warning restore CS0168
#pragma warning restore CS0162
#pragma warning restore CS1570
#pragma warning restore CS0219
#pragma warning restore CS8981
#pragma warning restore IDE0079
#pragma warning restore IDE1006
#pragma warning restore IDE0090
#pragma warning restore IDE0060
#pragma warning restore IDE0017
#pragma warning restore IDE0044
#pragma warning restore CS8632
#pragma warning restore CS8603
#pragma warning restore CS8600
#pragma warning restore CS8604
#pragma warning restore CS8625
#pragma warning restore CS8618
#pragma warning disable CS1591
#pragma warning restore CS0612
#pragma warning restore CS8612
#pragma warning restore CS1591
#pragma warning restore CS8618
#pragma warning restore CS0105
#pragma warning restore CS0109
