namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	#pragma warning disable CS0105

	using System.Collections.Concurrent;
	using System.Collections.Immutable;
	using System.Linq;
	using ProtoBuf;
	using ProtoBuf.Meta;
	using LanvaRen.UEM.SchemaRegistry;
	using global::Avro;
	using global::Avro.Generic;
	using global::Avro.IO;
	using global::Avro.Specific;
	using Newtonsoft.Json.Converters;
	using System.CodeDom.Compiler;
	using System.Runtime.CompilerServices;
	using System.Diagnostics.CodeAnalysis;
	using global::Microsoft.Extensions.DependencyInjection;

	// -------------------------------------------------------------------------
	// ENUMS
	// -------------------------------------------------------------------------

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceEntitlementResourceContext", Origin = "uem.device_entitlements.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceEntitlementResourceContext 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_UNKNOWN")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource should not be installed.&lt;/p&gt;
		///             &lt;p&gt;Allows for an uninstall to be performed on an entitlement that has already been sent.&lt;/p&gt;
		///             &lt;p&gt;Used when all entitlements are no longer valid, or in the event an error has occurred.&lt;/p&gt;
		/// </summary>
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_USER")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the user context of the device.&lt;/p&gt;
		///             &lt;p&gt;Exact semantics depends on the platform.&lt;/p&gt;
		///             &lt;p&gt;Android: Work Profile must be present.&lt;/p&gt;
		///             &lt;p&gt;Apple MDM Legacy: Only present on iOS and indicates a shared device.&lt;/p&gt;
		///             &lt;p&gt;Apple MDM V2: Device must be associated with an enrollment user. Any iOS device is eligible for this type.&lt;/p&gt;
		///             &lt;p&gt;Windows: Calendars, EmailBasic, EmailMicrosoftExchange, EmailVSync, RestrictionsOfficeApps, OutlookConfiguration, GlobalProxy, EdgeBrowserPolicy, LanguageSettings, OSMonitoringAgent, SensorManagement, UserDataSettingsWindowsDeviceInfo, UserDataSettingsWindowsUserData.&lt;/p&gt;
		///             &lt;p&gt;Windows (IncomingCalls only): &lt;b&gt;Values DEVICE or USER are exclusive:&amp;nbsp;&lt;/b&gt;only one resource can exist for this category per device, and the first value received becomes the defining value. Context changes and other updates are ignored, and the feature is removed in response to a unenroll or device wipe event.&lt;/p&gt;
		///             &lt;p&gt;Windows (WebCV only): &lt;b&gt;Values DEVICE or USER are exclusive:&amp;nbsp;&lt;/b&gt;changing values require running OMA-DM disable in between.&lt;/p&gt;
		///             &lt;p&gt;Windows (TrustedDevices only): &lt;b&gt;User context is non-existent:&amp;nbsp;&lt;/b&gt;will always be ignored.&lt;/p&gt;
		/// </summary>
		USER = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_DEVICE")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the device context.&lt;/p&gt;
		///             &lt;p&gt;Apple: Resource is installed at the device level on devices that support managing profiles at the device level. Currently DEP devices.&lt;/p&gt;
		///             &lt;p&gt;Windows: Restrictions, CloudPrinter, AppLock, Wifi, LocalMDM, ProvXML, VPN, APNS.&lt;/p&gt;
		///             &lt;p&gt;Windows (STRICT enrollment type): Pre-provisioning, BulkEnrollment (MDM-only), StagingPolicy (STRICT enrollment type + User Unified Device Management is mandatory and can't be turned off).&lt;/p&gt;
		///             &lt;p&gt;Windows WebCV: Device supports both context&lt;/p&gt;
		///             &lt;p&gt;Windows Vendor V2: Device supports both context&lt;/p&gt;
		/// </summary>
		DEVICE = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_ANDROID_FOR_WORK")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the Android work profile on the device. Android only.&lt;/p&gt;
		/// </summary>
		ANDROID_FOR_WORK = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_APPLE_MDM_V2_DEVICE")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the Apple MDM V2 device context. Apple platform over MDM protocol is built as independent features.&lt;/p&gt;
		///             &lt;p&gt;For e.g. to install a profile over Apple MDM, a payload is created and install step is executed. &lt;/p&gt;
		///             &lt;p&gt;Please follow below examples closely:&lt;/p&gt;
		///             &lt;p&gt;Example 1: If we plan to install Profile1 and AccountConfigurationExchangeActiveSync(AccountConfig) feature over Apple MDM as a device installable,&lt;/p&gt;
		///             &lt;p&gt;install steps should go as Profile1ProfilePayloadDevice(Profile1 payload) &amp;#8212; installed over the air &amp;gt; AccountConfig Device (AccountConfig feature) &amp;#8212; send via managed settings command configuration.&lt;/p&gt;
		///             &lt;p&gt;Example 2: If we plan to install Profile1 (ProfilePayload) and AccountConfig(AccountConfig) feature over Apple MDM as a user.&lt;/p&gt;
		///             &lt;p&gt;install steps should go as sch.Profile1Payload User(Profile Payload) &amp;#8212; installed over the air &amp;gt; AccountConfig user(AccountConfig feature) &amp;#8212; send via managed settings command configuration.&lt;/p&gt;
		///             &lt;p&gt;Please note:&amp;nbsp;&lt;/p&gt;
		///             &lt;p&gt;All the payloads and features supported on Apple MDM platform are devicesupporteds, install step is required to install those payloads and Apple MDM feature on the device context level.&lt;/p&gt;
		///             &lt;p&gt;All the features, which are supported at the user level, it is required to install user level resource for the user installation. (&lt;/p&gt;
	/// </summary>
		APPLE_MDM_V2_DEVICE = 4,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_APPLE_MDM_V2_USER")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the Apple MDM V2 user context on the device. Apple platform over MDM protocol is built as independent features.&lt;/p&gt;
	/// </summary>
		APPLE_MDM_V2_USER = 5,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_CONTEXT_ANDROID_MANAGEMENT_API")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource should be set up via device policies for Devices turning to Android Management API. Android only.&lt;/p&gt;
		/// </summary>
		ANDROID_MANAGEMENT_API = 6,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceEntitlementResourceTarget", Origin = "uem.device_entitlements.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceEntitlementResourceTarget 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_TARGET_NONE")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource should not be installed.&lt;/p&gt;
		///             &lt;p&gt;Allows for an uninstall to be performed on an entitlement that has already been sent.&lt;/p&gt;
		///             &lt;p&gt;Used when all entitlements are no longer valid, or in the event an error has occurred.&lt;/p&gt;
		/// </summary>
		NONE = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_TARGET_AGENT")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the Agent.&lt;/p&gt;
		/// </summary>
		AGENT = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_TARGET_NATIVE_CLIENT")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into the native client.&lt;/p&gt;
		/// </summary>
		NATIVE_CLIENT = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_RESOURCE_TARGET_BOTH")]
		/// <summary>
		/// &lt;p&gt;Indicates that the resource was to be installed into both the Agent and native client.&lt;/p&gt;
		/// </summary>
		BOTH = 3,
	}

	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedDeviceEntitlementStatus", Origin = "uem.device_entitlements.proto")]
	[Newtonsoft.Json.JsonConverterAttribute(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	[System.Text.Json.Serialization.JsonConverterAttribute(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedDeviceEntitlementStatus 
	{
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_STATUS_UNKNOWN")]
		UNKNOWN = 0,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_STATUS_ASSIGNED")]
		/// <summary>
		/// &lt;p&gt;Entitlement is included in device un-filtered entitlement result set&lt;/p&gt;
		/// </summary>
		ASSIGNED = 1,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_STATUS_CONFLICTED")]
		/// <summary>
		/// &lt;p&gt;Entitlement is not included in device un-filtered entitlement result set&lt;/p&gt;
		/// </summary>
		CONFLICTED = 2,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_STATUS_ASSIGNED_WITH_CONFLICT")]
		/// <summary>
		/// &lt;p&gt;Entitlement is included in device un-filtered entitlement result set without additional payload information from conflict set.&lt;/p&gt;
		///             &lt;p&gt;I.E. This resource is the right one to install but it might have some parameters that can't be applied due to&lt;/p&gt;
		///             &lt;p&gt;conflicts with other product entitlements.&lt;/p&gt;
		/// </summary>
		ASSIGNED_WITH_CONFLICT = 3,
		[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_DEVICE_ENTITLEMENT_STATUS_DEFERRED")]
		/// <summary>
		/// &lt;p&gt;Entitlement is included in device un-filtered entitlement result set, but with a deferral.&lt;/p&gt;
		///             &lt;p&gt;I.E. Entitlement status is unknown due to MEG access being momentarily held by another thread.&lt;/p&gt;
		/// </summary>
		DEFERRED = 4,
	}
}
