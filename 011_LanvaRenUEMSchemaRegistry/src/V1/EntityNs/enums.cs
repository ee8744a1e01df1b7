#region Aliases


#endregion

using Avro;
using Avro.Specific;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Text.Json.Serialization;

#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum for the different ways to handle post-install auto updates for Application declarations
	///  - UNKNOWN
	///  - DEFAULT
	///  - HIGH_PRIORITY
	///  - POSTPONED
	/// </summary>
	[Alias("entity_ns.supported_application_auto_update_priority", SchemaUri = "avro://entity_ns/supported_application_auto_update_priority")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedApplicationAutoUpdatePriority", UseProtoMembersOnly = true, Origin = "entity_ns.supported_application_auto_update_priority.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedApplicationAutoUpdatePriority
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_AUTO_UPDATE_PRIORITY_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_AUTO_UPDATE_PRIORITY_DEFAULT")]
		DEFAULT = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_AUTO_UPDATE_PRIORITY_HIGH_PRIORITY")]
		HIGH_PRIORITY = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_AUTO_UPDATE_PRIORITY_POSTPONED")]
		POSTPONED = 3
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum to describe possible inferred types for supported_application's inferred_type field
	///  - UNKNOWN
	///  - PERSONAL
	///  - SYSTEM
	/// </summary>
	[Alias("entity_ns.supported_application_inferred_type", SchemaUri = "avro://entity_ns/supported_application_inferred_type")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedApplicationInferredType", UseProtoMembersOnly = true, Origin = "entity_ns.supported_application_inferred_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedApplicationInferredType
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_INFERRED_TYPE_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_INFERRED_TYPE_PERSONAL")]
		PERSONAL = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_INFERRED_TYPE_SYSTEM")]
		SYSTEM = 2
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum to describe possible types for supported_application
	///  - UNKNOWN
	///  - INTERNAL
	///  - PUBLIC
	///  - PURCHASED
	///  - CUSTOMB2B
	///  - WEB
	///  - PRODUCT
	///  - UNMANAGED
	///  - BOOTSTRAP_PACKAGE
	/// </summary>
	[Alias("entity_ns.supported_application_type", SchemaUri = "avro://entity_ns/supported_application_type")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedApplicationType", UseProtoMembersOnly = true, Origin = "entity_ns.supported_application_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedApplicationType
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_INTERNAL")]
		INTERNAL = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_PUBLIC")]
		PUBLIC = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_PURCHASED")]
		PURCHASED = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_CUSTOMB2B")]
		CUSTOMB2B = 4,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_WEB")]
		WEB = 5,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_PRODUCT")]
		PRODUCT = 6,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_UNMANAGED")]
		UNMANAGED = 7,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_APPLICATION_TYPE_BOOTSTRAP_PACKAGE")]
		BOOTSTRAP_PACKAGE = 8
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum definition for eBook type declaration book definition book type.
	/// </summary>
	[Alias("entity_ns.supported_book_type", SchemaUri = "avro://entity_ns/supported_book_type")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedBookType", UseProtoMembersOnly = true, Origin = "entity_ns.supported_book_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedBookType
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_BOOK_TYPE_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_BOOK_TYPE_NONE")]
		NONE = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_BOOK_TYPE_INTERNAL")]
		INTERNAL = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_BOOK_TYPE_PUBLIC")]
		PUBLIC = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_BOOK_TYPE_PURCHASED")]
		PURCHASED = 4
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// This enum defines the maximum scope of the profile.
	/// Device context profiles will be installed on each device, while
	/// user context profiles will be installed on each device the user is signed into.
	///  - UNKNOWN
	///  - USER
	///  - DEVICE
	///  - ANDROID_FOR_WORK
	///  - APPLE_MDM_V2_DEVICE
	///  - APPLE_MDM_V2_USER
	///  - ANDROID_MANAGEMENT_API
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedDesiredProfileParametersResourceContext", UseProtoMembersOnly = true, Origin = "entity_ns.desired_profile_parameters.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedDesiredProfileParametersResourceContext
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_USER")]
		USER = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_DEVICE")]
		DEVICE = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_ANDROID_FOR_WORK")]
		ANDROID_FOR_WORK = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_APPLE_MDM_V2_DEVICE")]
		APPLE_MDM_V2_DEVICE = 4,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_APPLE_MDM_V2_USER")]
		APPLE_MDM_V2_USER = 5,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_CONTEXT_ANDROID_MANAGEMENT_API")]
		ANDROID_MANAGEMENT_API = 6
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// This enum defines the profile target.
	///  - NONE
	///  - AGENT
	///  - NATIVE_CLIENT
	///  - BOTH
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedDesiredProfileParametersResourceTarget", UseProtoMembersOnly = true, Origin = "entity_ns.desired_profile_parameters.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedDesiredProfileParametersResourceTarget
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_TARGET_NONE")]
		NONE = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_TARGET_AGENT")]
		AGENT = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_TARGET_NATIVE_CLIENT")]
		NATIVE_CLIENT = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DESIRED_PROFILE_PARAMETERS_RESOURCE_TARGET_BOTH")]
		BOTH = 3
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// This enum defines the device type on which Desired Metadata Object can be deployed.
	///  - UNKNOWN
	///  - ANDROID
	///  - APPLE
	///  - APPLE_OS_X
	///  - APPLE_TV
	///  - AVERY_DENNISON_PRINTER
	///  - CHROME_BOOK
	///  - CHROME_OS
	///  - DATA_MAX_O_NEIL_PRINTER
	///  - EPSON
	///  - IOT_DEVICE
	///  - IOT_GATEWAY
	///  - LINUX
	///  - PROFILE_RESOURCE
	///  - QNX
	///  - TOSHIBA_PRINTER
	///  - WINDOWS_MOBILE
	///  - WINDOWS_PC
	///  - WIN_RT
	///  - ZEBRA_PRINTER
	///  - APPLE_VISION
	///  - IOT_PRINTER
	/// </summary>
	[Alias("entity_ns.supported_device_type", SchemaUri = "avro://entity_ns/supported_device_type")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedDeviceType", UseProtoMembersOnly = true, Origin = "entity_ns.supported_device_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedDeviceType
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_ANDROID")]
		ANDROID = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_APPLE")]
		APPLE = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_APPLE_OS_X")]
		APPLE_OS_X = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_APPLE_TV")]
		APPLE_TV = 4,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_AVERY_DENNISON_PRINTER")]
		AVERY_DENNISON_PRINTER = 5,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_CHROME_BOOK")]
		CHROME_BOOK = 6,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_CHROME_OS")]
		CHROME_OS = 7,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_DATA_MAX_O_NEIL_PRINTER")]
		DATA_MAX_O_NEIL_PRINTER = 8,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_EPSON")]
		EPSON = 9,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_IOT_DEVICE")]
		IOT_DEVICE = 10,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_IOT_GATEWAY")]
		IOT_GATEWAY = 11,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_LINUX")]
		LINUX = 12,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_PROFILE_RESOURCE")]
		PROFILE_RESOURCE = 13,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_QNX")]
		QNX = 14,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_TOSHIBA_PRINTER")]
		TOSHIBA_PRINTER = 15,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_WINDOWS_MOBILE")]
		WINDOWS_MOBILE = 16,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_WINDOWS_PC")]
		WINDOWS_PC = 17,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_WIN_RT")]
		WIN_RT = 18,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_ZEBRA_PRINTER")]
		ZEBRA_PRINTER = 19,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_APPLE_VISION")]
		APPLE_VISION = 20,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_DEVICE_TYPE_IOT_PRINTER")]
		IOT_PRINTER = 21
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum to describe internal book file type for supported EbookTypeDeclaration mdm definition.
	///  - UNKNOWN
	///  - NONE
	///  - EPUB
	///  - PDF
	///  - IBOOK
	/// </summary>
	[Alias("entity_ns.supported_internal_book_file_type", SchemaUri = "avro://entity_ns/supported_internal_book_file_type")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedInternalBookFileType", UseProtoMembersOnly = true, Origin = "entity_ns.supported_internal_book_file_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedInternalBookFileType
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_INTERNAL_BOOK_FILE_TYPE_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_INTERNAL_BOOK_FILE_TYPE_NONE")]
		NONE = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_INTERNAL_BOOK_FILE_TYPE_EPUB")]
		EPUB = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_INTERNAL_BOOK_FILE_TYPE_PDF")]
		PDF = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_INTERNAL_BOOK_FILE_TYPE_IBOOK")]
		IBOOK = 4
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum to describe the supported notification priority settings for app declarations
	///  - UNKNOWN
	///  - IMPORTANT
	///  - NORMAL
	///  - NOW
	/// </summary>
	[Alias("entity_ns.supported_notification_priority", SchemaUri = "avro://entity_ns/supported_notification_priority")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedNotificationPriority", UseProtoMembersOnly = true, Origin = "entity_ns.supported_notification_priority.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedNotificationPriority
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_NOTIFICATION_PRIORITY_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_NOTIFICATION_PRIORITY_IMPORTANT")]
		IMPORTANT = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_NOTIFICATION_PRIORITY_NORMAL")]
		NORMAL = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_NOTIFICATION_PRIORITY_NOW")]
		NOW = 3
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum definition for Os Update declaration field SupportedOsUpdateInstallStatus
	///  - UNKNOWN
	///  - INSTALLED
	///  - IN_PROGRESS
	///  - FAILED
	///  - INSTALL_PENDING
	/// </summary>
	[Alias("entity_ns.supported_os_update_install_status", SchemaUri = "avro://entity_ns/supported_os_update_install_status")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedOsUpdateInstallStatus", UseProtoMembersOnly = true, Origin = "entity_ns.supported_os_update_install_status.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedOsUpdateInstallStatus
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_OS_UPDATE_INSTALL_STATUS_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_OS_UPDATE_INSTALL_STATUS_INSTALLED")]
		INSTALLED = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_OS_UPDATE_INSTALL_STATUS_IN_PROGRESS")]
		IN_PROGRESS = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_OS_UPDATE_INSTALL_STATUS_FAILED")]
		FAILED = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_OS_UPDATE_INSTALL_STATUS_INSTALL_PENDING")]
		INSTALL_PENDING = 4
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
#pragma warning disable CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	/// <summary>
	/// Enum for supported profiles' configurations types.
	/// </summary>
	[Alias("entity_ns.supported_profile_configuration_type", SchemaUri = "avro://entity_ns/supported_profile_configuration_type")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = "EntitySupportedProfileConfigurationType", UseProtoMembersOnly = true, Origin = "entity_ns.supported_profile_configuration_type.proto")]
	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumConverter))]
	public enum SupportedProfileConfigurationType
	{
		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_UNKNOWN")]
		UNKNOWN = 0,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_AGENT_SETTINGS")]
		AGENT_SETTINGS = 1,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APP_CATALOG")]
		APP_CATALOG = 2,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APP_CONFIG_SETTINGS_ENDPOINT")]
		APP_CONFIG_SETTINGS_ENDPOINT = 3,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APP_PROFILE")]
		APP_PROFILE = 4,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APP_RESTRICTION")]
		APP_RESTRICTION = 5,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APP_WRAPPING_PROFILE")]
		APP_WRAPPING_PROFILE = 6,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APPLE_EDUCATION_PROFILE")]
		APPLE_EDUCATION_PROFILE = 7,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_APPLICATION")]
		APPLICATION = 8,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_CONTAINER")]
		CONTAINER = 9,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_CONTENT_MANAGEMENT")]
		CONTENT_MANAGEMENT = 10,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_CUSTOM")]
		CUSTOM = 11,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_CUSTOM_EMAIL")]
		CUSTOM_EMAIL = 12,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_DEVICE")]
		DEVICE = 13,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_ENSURE_DEVICE_UNLOCKED_PROFILE")]
		ENSURE_DEVICE_UNLOCKED_PROFILE = 14,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_GEOFENCING_AREA")]
		GEOFENCING_AREA = 15,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_HID_PASSPORT_SERVICE_SETTINGS")]
		HID_PASSPORT_SERVICE_SETTINGS = 16,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_HORIZON_WEB_APP")]
		HORIZON_WEB_APP = 17,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_MDM")]
		MDM = 18,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_MDM_COMMAND")]
		MDM_COMMAND = 19,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_MDM_COMPLIANCE")]
		MDM_COMPLIANCE = 20,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_MOBILE_THREAT_DEFENSE")]
		MOBILE_THREAT_DEFENSE = 21,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_MODULAR_SDK_PROFILES")]
		MODULAR_SDK_PROFILES = 22,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_PRINTER")]
		PRINTER = 23,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_PRINTER_FILES")]
		PRINTER_FILES = 24,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_PRIVACY_PREFERENCES")]
		PRIVACY_PREFERENCES = 25,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_PRIVACY_WEB_CLIP")]
		PRIVACY_WEB_CLIP = 26,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_PROFILE_POLICY")]
		PROFILE_POLICY = 27,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_PROFILE_RESOURCE")]
		PROFILE_RESOURCE = 28,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_SDK_POLICIES")]
		SDK_POLICIES = 29,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_SECURE_BROWSER")]
		SECURE_BROWSER = 30,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_SHARED_DEVICE")]
		SHARED_DEVICE = 31,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_SHOW_SPECIFIC_APPS")]
		SHOW_SPECIFIC_APPS = 32,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_SINGLE_APP_MODE_PROFILE")]
		SINGLE_APP_MODE_PROFILE = 33,

		[ProtoEnum(Name="ENTITY_NS_SUPPORTED_PROFILE_CONFIGURATION_TYPE_WINDOWS_RT_SCEP_PROFILE")]
		WINDOWS_RT_SCEP_PROFILE = 34
	}
}
#pragma warning restore CS0108, CS0219, CS1591, CS8618, CS8632, CS8669
