/*
 * Builds the protobuf file descriptor for the client interface messages and defines the enums
 * those messages use. The static constructor of HubClientApiPayloadsReflection decodes an embedded
 * serialized descriptor and binds each message and enum in it to a CLR type, a parser and a list
 * of property names. The enums are integer-backed, and their numbers are what travels on the wire,
 * so renumbering a member changes what data that was already written means, while renaming one
 * does not change the bytes.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace EvviNo.Hub.HubApi {

/// <summary>
/// Holds one descriptor for the whole file; the CLR runs the static constructor once, on the first
/// touch of this class, so Descriptor is built before any caller reads it.
/// </summary>
public static class HubClientApiPayloadsReflection {
	#region Descriptor
	/// <summary>
	/// Reading this property is enough to trigger the static constructor if it has not run yet.
	/// </summary>
	public static pbr::FileDescriptor Descriptor {
		get { return descriptor; }
	}
	/// <summary>
	/// Assigned only in the static constructor; every later read shares this same instance.
	/// </summary>
	private static pbr::FileDescriptor descriptor;
	/// <summary>
	/// If decoding or building throws here, the type initializer fails, and every later access to
	/// this class throws TypeInitializationException instead of retrying.
	/// </summary>
	static HubClientApiPayloadsReflection() {
		// The literals are concatenated before decoding, so the split points carry no meaning;
		// only the joined text has to be valid Base64, and any change to the messages it describes
		// must be matched by the type list below.
		byte[] descriptorData = global::System.Convert.FromBase64String(
			string.Concat(
				"CiFwcm90b3MvSHViQ2xpZW50QXBpUGF5bG9hZHMucHJvdG8ieQoVQ2xpZW50", 
				"U2V0dGluZ3NSZXF1ZXN0EhIKCnJlcXVlc3RfaWQYASABKAkSEAoIbG9jYXRp", 
				"b24YAiABKAkSIwoNcHJvdG9jb2xfdHlwZRgDIAEoDjIMLklwY1Byb3RvY29s", 
				"EhUKDWluY2x1ZGVfY2VydHMYBCABKAgi4QEKCFVzZXJEYXRhEg8KB3VzZXJf", 
				"aWQYASABKAUSEQoJdXNlcl9uYW1lGAIgASgJEhIKCmZpcnN0X25hbWUYAyAB", 
				"KAkSEQoJbGFzdF9uYW1lGAQgASgJEg0KBWVtYWlsGAUgASgJEg4KBmRvbWFp", 
				"bhgGIAEoCRIUCgxhY2NvdW50X3R5cGUYByABKAkSDgoGYXZhdGFyGAggASgJ", 
				"EhIKCmdyb3VwX2NvZGUYCSABKAkSGQoRbG9jYXRpb25fZ3JvdXBfaWQYCiAB", 
				"KAkSFgoObG9jYXRpb25fZ3JvdXAYCyABKAki8wEKEERldmljZURldGFpbERh", 
				"dGESDAoEbmFtZRgBIAEoCRITCgtpc19lbnJvbGxlZBgCIAEoCBIZChFjb21w", 
				"bGlhbmNlX3N0YXR1cxgDIAEoCRIXCg9lbnJvbGxlZF9zZXJ2ZXIYBCABKAkS", 
				"HgoWaXNfaW50ZXJuZXRfYWNjZXNzaWJsZRgFIAEoCBIdChVpc19hd3NlcnZl", 
				"cl9jb25uZWN0ZWQYBiABKAgSFQoNc2VyaWFsX251bWJlchgHIAEoCRIUCgxp", 
				"c19lbmNyeXB0ZWQYCCABKAgSHAoUZGV2aWNlX2ZyaWVuZGx5X25hbWUYCSAB", 
				"KAki0wEKEUFjY291bnREZXRhaWxEYXRhEhwKCXVzZXJfZGF0YRgBIAEoCzIJ", 
				"LlVzZXJEYXRhEi0KEmRldmljZV9kZXRhaWxfZGF0YRgCIAEoCzIRLkRldmlj", 
				"ZURldGFpbERhdGESNAoMc3VwcG9ydF9kYXRhGAMgASgLMh4uQWNjb3VudERl", 
				"dGFpbERhdGEuU3VwcG9ydERhdGEaOwoLU3VwcG9ydERhdGESFQoNc3VwcG9y", 
				"dF9waG9uZRgBIAEoCRIVCg1zdXBwb3J0X2VtYWlsGAIgASgJIo4DChdTaWxl", 
				"bnRFbnJvbGxtZW50UmVxdWVzdBIOCgZlbnJvbGwYASABKAkSDQoFaW1hZ2UY", 
				"AiABKAkSDgoGc2VydmVyGAMgASgJEg8KB2xnX25hbWUYBCABKAkSEAoIdXNl", 
				"cm5hbWUYBSABKAkSEAoIcGFzc3dvcmQYBiABKAkSIAoYYXNzaWduX3RvX2xv", 
				"Z2dlZF9pbl91c2VyGAcgASgJEhYKDnN0YWdlX3VzZXJuYW1lGAggASgJEhUK", 
				"DXNlY3VyaXR5X3R5cGUYCSABKAkSHAoUc3RhZ2VfZW1haWxfdXNlcm5hbWUY", 
				"CiABKAkSFgoOc3RhZ2VfcGFzc3dvcmQYCyABKAkSEwoLc3RhZ2VfZW1haWwY", 
				"DCABKAkSHQoVZGV2aWNlX293bmVyc2hpcF90eXBlGA0gASgJEhwKFGlzX211", 
				"bHRpX3VzZXJfZGV2aWNlGA4gASgJEhgKEHJlYm9vdF9ub19ub3RpZnkYDyAB", 
				"KAkSHAoUZW5hYmxlX2JldGFfZmVhdHVyZXMYECABKAkiSwoYU2lsZW50RW5y", 
				"b2xsbWVudFJlc3BvbnNlEh8KF2lzX29wZXJhdGlvbl9zdWNjZXNzZnVsGAEg", 
				"ASgIEg4KBmVycm9ycxgCIAMoCSIoChFDb25kaXRpb25hbEFjY2VzcxITCgtz", 
				"eW5jX2dvb2dsZRgBIAEoCCKOAQoPQml0bG9ja2VyUHJvbXB0EgsKA3BpbhgB", 
				"IAEoCRIWCg5taW5pbXVtX2xlbmd0aBgCIAEoBRIvCgR0eXBlGAMgASgOMiEu", 
				"Qml0bG9ja2VyUHJvbXB0Q29tbXVuaWNhdGlvblR5cGUSJQodQml0bG9ja2Vy", 
				"UGluQ29tcGxleGl0eUVuYWJsZWQYBCABKAgimwEKCEdEUFJEYXRhEhkKEXNo", 
				"b3dfcHJpdmFjeV9wYWdlGAEgASgIEhsKE2lzX3ByaXZhY3lfYWNjZXB0ZWQY", 
				"AiABKAgSGwoTc2hvd19hbmFseXRpY3NfcGFnZRgDIAEoCBIkChxpc19jb2xs", 
				"ZWN0X2FuYWx5dGljc19hbGxvd2VkGAQgASgIEhQKDHByaXZhY3lfbGluaxgF", 
				"IAEoCSJ3ChJQb3N0RW5yb2xsbWVudERhdGESEgoKYXBwc19jb3VudBgBIAEo", 
				"BRIWCg5wcm9maWxlc19jb3VudBgCIAEoBRIgCgtlbnRpdHlfZGF0YRgDIAMo", 
				"CzILLkVudGl0eURhdGESEwoLZHNtX2VuYWJsZWQYBCABKAgihgIKCkVudGl0", 
				"eURhdGESFQoNcmVzb3VyY2VfdWRpZBgBIAEoCRIRCgllbnRpdHlfaWQYAiAB", 
				"KAkSFAoMZGlzcGxheV9uYW1lGAMgASgJEioKDXJlc291cmNlX3R5cGUYBCAB", 
				"KA4yEy5FbnRpdHlSZXNvdXJjZVR5cGUSJgoLYWN0aW9uX3R5cGUYBSABKA4y", 
				"ES5FbnRpdHlBY3Rpb25UeXBlEioKDWFjdGlvbl9TdGF0dXMYBiABKA4yEy5F", 
				"bnRpdHlBY3Rpb25TdGF0dXMSDwoHdmVyc2lvbhgHIAEoCRITCgtzb3VyY2Vf", 
				"dHlwZRgIIAEoCRISCgpwYWNrYWdlX2lkGAkgASgJIpwCChZQb3N0RW5yb2xs", 
				"bWVudFNldHRpbmdzEhYKDndlbGNvbWVfaGVhZGVyGAEgASgJEhkKEXdlbGNv", 
				"bWVfc3ViaGVhZGVyGAIgASgJEhkKEXdlbGNvbWVfYm9keV90ZXh0GAMgASgJ", 
				"EjUKLXdpbl9ydF9mb2N1c2VkX2Vucm9sbG1lbnRfZ2V0X3N0YXJ0ZWRfZW5h", 
				"YmxlZBgEIAEoCBIqCiJ3aW5fcnRfZm9jdXNlZF9tb2RlX2Vucm9sbG1lbnRf", 
				"cGluGAUgASgJEjEKKXdpbl9ydF9mb2N1c2VkX2Vucm9sbG1lbnRfZXhpdF9r", 
				"ZXlfc3Ryb2tlGAYgASgJEh4KFm5vX29uYm9hcmRpbmdfd29ya2Zsb3cYByAB", 
				"KAgigwIKFFZhbGlkYXRlVG9rZW5QYXlsb2FkEg0KBXRva2VuGAEgASgJEioK", 
				"DXJlc291cmNlX3R5cGUYAiABKA4yEy5FbnRpdHlSZXNvdXJjZVR5cGUSLQoS", 
				"dG9rZW5fdmFsaWRfc3RhdHVzGAMgASgOMhEuVG9rZW5WYWxpZFN0YXR1cxIV", 
				"Cg1lcnJvcl9tZXNzYWdlGAQgASgJEjgKCmNsYWltX2luZm8YBSADKAsyJC5W", 
				"YWxpZGF0ZVRva2VuUGF5bG9hZC5DbGFpbUluZm9FbnRyeRowCg5DbGFpbUlu", 
				"Zm9FbnRyeRILCgNrZXkYASABKAkSDQoFdmFsdWUYAiABKAk6AjgBIlMKEVJv", 
				"b3RPZlRydXN0Q29uZmlnEioKDXJlc291cmNlX3R5cGUYASABKA4yEy5FbnRp", 
				"dHlSZXNvdXJjZVR5cGUSEgoKaXNfZW5hYmxlZBgCIAEoCCphCgtJcGNQcm90", 
				"b2NvbBIVChFJUENfUFJPVE9DT0xfR1JQQxAAEh0KGUlQQ19QUk9UT0NPTF9B", 
				"UFBfU0VSVklDRVMQARIcChhJUENfUFJPVE9DT0xfTkFNRURfUElQRVMQAiq5", 
				"AQogQml0bG9ja2VyUHJvbXB0Q29tbXVuaWNhdGlvblR5cGUSKwonQklUTE9D", 
				"S0VSX1BST01QVF9DT01NVU5JQ0FUSU9OX1RZUEVfUElOEAASMgouQklUTE9D", 
				"S0VSX1BST01QVF9DT01NVU5JQ0FUSU9OX1RZUEVfUEFTU1BIUkFTRRABEjQK", 
				"MEJJVExPQ0tFUl9QUk9NUFRfQ09NTVVOSUNBVElPTl9UWVBFX0VOSEFOQ0VE", 
				"X1BJThACKqkCChJFbnRpdHlSZXNvdXJjZVR5cGUSIAocRU5USVRZX1JFU09V", 
				"UkNFX1RZUEVfVU5LTk9XThAAEh0KGUVOVElUWV9SRVNPVVJDRV9UWVBFX0FQ", 
				"UFMQARIiCh5FTlRJVFlfUkVTT1VSQ0VfVFlQRV9XT1JLRkxPV1MQAhIhCh1F", 
				"TlRJVFlfUkVTT1VSQ0VfVFlQRV9QUk9GSUxFUxADEiQKIEVOVElUWV9SRVNP", 
				"VVJDRV9UWVBFX1RJTUVfV0lORE9XEAQSIAocRU5USVRZX1JFU09VUkNFX1RZ", 
				"UEVfU0NSSVBUUxAFEiAKHEVOVElUWV9SRVNPVVJDRV9UWVBFX1NFTlNPUlMQ", 
				"BhIhCh1FTlRJVFlfUkVTT1VSQ0VfVFlQRV9CQVNFTElORRAHKrQBChBFbnRp", 
				"dHlBY3Rpb25UeXBlEh4KGkVOVElUWV9BQ1RJT05fVFlQRV9VTktOT1dOEAAS", 
				"HgoaRU5USVRZX0FDVElPTl9UWVBFX0lOU1RBTEwQARIdChlFTlRJVFlfQUNU", 
				"SU9OX1RZUEVfUkVNT1ZFEAISIQodRU5USVRZX0FDVElPTl9UWVBFX1JFX0lO", 
				"U1RBTEwQAxIeChpFTlRJVFlfQUNUSU9OX1RZUEVfVVBHUkFERRAEKqUBChJF", 
				"bnRpdHlBY3Rpb25TdGF0dXMSJAogRU5USVRZX0FDVElPTl9TVEFUVVNfSU5J", 
				"VElBTElaRUQQABIkCiBFTlRJVFlfQUNUSU9OX1NUQVRVU19JTl9QUk9HUkVT", 
				"UxABEiIKHkVOVElUWV9BQ1RJT05fU1RBVFVTX1BST0NFU1NFRBACEh8KG0VO", 
				"VElUWV9BQ1RJT05fU1RBVFVTX0ZBSUxFRBADKqACChBUb2tlblZhbGlkU3Rh", 
				"dHVzEiIKHlRPS0VOX1ZBTElEX1NUQVRVU19VTlNQRUNJRklFRBAAEhwKGFRP", 
				"S0VOX1JPVF9OT1RfQVBQTElDQUJMRRABEg8KC1RPS0VOX1ZBTElEEAISFwoT", 
				"VE9LRU5fRVJST1JfTUlTU0lORxADEhwKGFRPS0VOX0VSUk9SX1BBUlNFX0ZB", 
				"SUxFRBAEEhcKE1RPS0VOX0VSUk9SX0VYUElSRUQQBRIhCh1UT0tFTl9FUlJP", 
				"Ul9KV0tTX0ZFVENIX0ZBSUxFRBAGEiEKHVRPS0VOX0VSUk9SX1NJR05BVFVS", 
				"RV9JTlZBTElEEAcSIwofVE9LRU5fRVJST1JfQ0VSVElGSUNBVEVfUkVWT0tF", 
				"RBAIQhqqAhdXb3Jrc3BhY2VPbmUuSHViLkh1YkFwaWIGcHJvdG8z"));
		// The empty dependency array means the descriptor imports no other file. Message entries
		// are paired with the descriptor's messages by position, and each property-name array with
		// that message's fields by position, so reordering either one breaks reflection; the enum
		// array pairs with the descriptor's enums in order. The null argument is the absent
		// extension list, and the trailing nulls on each message mean no oneofs and no nested
		// enums. AccountDetailData registers a nested SupportData type, while
		// ValidateTokenPayload's single null nested entry is a nested message with no CLR type.
		descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
			new pbr::FileDescriptor[] { },
			new pbr::GeneratedClrTypeInfo(new[] { typeof(global::EvviNo.Hub.HubApi.IpcProtocol), typeof(global::EvviNo.Hub.HubApi.BitlockerPromptCommunicationType), typeof(global::EvviNo.Hub.HubApi.EntityResourceType), typeof(global::EvviNo.Hub.HubApi.EntityActionType), typeof(global::EvviNo.Hub.HubApi.EntityActionStatus), typeof(global::EvviNo.Hub.HubApi.TokenValidStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.ClientSettingsRequest), global::EvviNo.Hub.HubApi.ClientSettingsRequest.Parser, new[]{ "RequestId", "Location", "ProtocolType", "IncludeCerts" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.UserData), global::EvviNo.Hub.HubApi.UserData.Parser, new[]{ "UserId", "UserName", "FirstName", "LastName", "Email", "Domain", "AccountType", "Avatar", "GroupCode", "LocationGroupId", "LocationGroup" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.DeviceDetailData), global::EvviNo.Hub.HubApi.DeviceDetailData.Parser, new[]{ "Name", "IsEnrolled", "ComplianceStatus", "EnrolledServer", "IsInternetAccessible", "IsAwserverConnected", "SerialNumber", "IsEncrypted", "DeviceFriendlyName" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.AccountDetailData), global::EvviNo.Hub.HubApi.AccountDetailData.Parser, new[]{ "UserData", "DeviceDetailData", "SupportData" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.AccountDetailData.Types.SupportData), global::EvviNo.Hub.HubApi.AccountDetailData.Types.SupportData.Parser, new[]{ "SupportPhone", "SupportEmail" }, null, null, null)}),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.SilentEnrollmentRequest), global::EvviNo.Hub.HubApi.SilentEnrollmentRequest.Parser, new[]{ "Enroll", "Image", "Server", "LgName", "Username", "Password", "AssignToLoggedInUser", "StageUsername", "SecurityType", "StageEmailUsername", "StagePassword", "StageEmail", "DeviceOwnershipType", "IsMultiUserDevice", "RebootNoNotify", "EnableBetaFeatures" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.SilentEnrollmentResponse), global::EvviNo.Hub.HubApi.SilentEnrollmentResponse.Parser, new[]{ "IsOperationSuccessful", "Errors" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.ConditionalAccess), global::EvviNo.Hub.HubApi.ConditionalAccess.Parser, new[]{ "SyncGoogle" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.BitlockerPrompt), global::EvviNo.Hub.HubApi.BitlockerPrompt.Parser, new[]{ "Pin", "MinimumLength", "Type", "BitlockerPinComplexityEnabled" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.GDPRData), global::EvviNo.Hub.HubApi.GDPRData.Parser, new[]{ "ShowPrivacyPage", "IsPrivacyAccepted", "ShowAnalyticsPage", "IsCollectAnalyticsAllowed", "PrivacyLink" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.PostEnrollmentData), global::EvviNo.Hub.HubApi.PostEnrollmentData.Parser, new[]{ "AppsCount", "ProfilesCount", "EntityData", "DsmEnabled" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.EntityData), global::EvviNo.Hub.HubApi.EntityData.Parser, new[]{ "ResourceUdid", "EntityId", "DisplayName", "ResourceType", "ActionType", "ActionStatus", "Version", "SourceType", "PackageId" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.PostEnrollmentSettings), global::EvviNo.Hub.HubApi.PostEnrollmentSettings.Parser, new[]{ "WelcomeHeader", "WelcomeSubheader", "WelcomeBodyText", "WinRtFocusedEnrollmentGetStartedEnabled", "WinRtFocusedModeEnrollmentPin", "WinRtFocusedEnrollmentExitKeyStroke", "NoOnboardingWorkflow" }, null, null, null),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.ValidateTokenPayload), global::EvviNo.Hub.HubApi.ValidateTokenPayload.Parser, new[]{ "Token", "ResourceType", "TokenValidStatus", "ErrorMessage", "ClaimInfo" }, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
				new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.HubApi.RootOfTrustConfig), global::EvviNo.Hub.HubApi.RootOfTrustConfig.Parser, new[]{ "ResourceType", "IsEnabled" }, null, null, null)
			}));
	}
	#endregion
}
#region Enums
/// <summary>
/// Value 0 is the proto3 default, so a field of this type left unset reads back as
/// IPC_PROTOCOL_GRPC; a number this enum does not name, received from a newer peer, is kept as the
/// raw integer cast to this type.
/// </summary>
public enum IpcProtocol {
	IPC_PROTOCOL_GRPC = 0,
	IPC_PROTOCOL_APP_SERVICES = 1,
	IPC_PROTOCOL_NAMED_PIPES = 2,
}
/// <summary>
/// Second in the enum array of the descriptor constructor; a field of this type left unset reads as
/// BITLOCKER_PROMPT_COMMUNICATION_TYPE_PIN because that member is 0.
/// </summary>
public enum BitlockerPromptCommunicationType {
	BITLOCKER_PROMPT_COMMUNICATION_TYPE_PIN = 0,
	BITLOCKER_PROMPT_COMMUNICATION_TYPE_PASSPHRASE = 1,
	BITLOCKER_PROMPT_COMMUNICATION_TYPE_ENHANCED_PIN = 2,
}

/// <summary>
/// Zero is both UNKNOWN and the unset value, so after parsing, an absent field and an explicit
/// UNKNOWN can't be told apart.
/// </summary>
public enum EntityResourceType {
	ENTITY_RESOURCE_TYPE_UNKNOWN = 0,
	/// <summary>
	/// Values 1 to 7 are the named resource kinds; numbers outside 0 to 7 still parse and pass
	/// through as unnamed values.
	/// </summary>
	ENTITY_RESOURCE_TYPE_APPS = 1,
	ENTITY_RESOURCE_TYPE_WORKFLOWS = 2,
	ENTITY_RESOURCE_TYPE_PROFILES = 3,
	ENTITY_RESOURCE_TYPE_TIME_WINDOW = 4,
	ENTITY_RESOURCE_TYPE_SCRIPTS = 5,
	ENTITY_RESOURCE_TYPE_SENSORS = 6,
	ENTITY_RESOURCE_TYPE_BASELINE = 7,
}
/// <summary>
/// As with EntityResourceType, 0 is UNKNOWN and also what an unset field reads as; values 1 to 4
/// are the named actions, and any other number passes through as an unnamed value.
/// </summary>
public enum EntityActionType {
	ENTITY_ACTION_TYPE_UNKNOWN = 0,
	ENTITY_ACTION_TYPE_INSTALL = 1,
	ENTITY_ACTION_TYPE_REMOVE = 2,
	ENTITY_ACTION_TYPE_RE_INSTALL = 3,
	ENTITY_ACTION_TYPE_UPGRADE = 4,
}
/// <summary>
/// Here 0 is a real state, INITIALIZED, so an unset status and an explicit INITIALIZED read the
/// same; FAILED is 3, the highest named value.
/// </summary>
public enum EntityActionStatus {
	ENTITY_ACTION_STATUS_INITIALIZED = 0,
	ENTITY_ACTION_STATUS_IN_PROGRESS = 1,
	ENTITY_ACTION_STATUS_PROCESSED = 2,
	ENTITY_ACTION_STATUS_FAILED = 3,
}
/// <summary>
/// Zero is UNSPECIFIED, distinct from TOKEN_VALID at 2, so an unset status never reads as valid;
/// values 3 to 8 are the error outcomes named TOKEN_ERROR.
/// </summary>
public enum TokenValidStatus {
	TOKEN_VALID_STATUS_UNSPECIFIED = 0,
	/// <summary>
	/// Value 1 is a separate outcome from both TOKEN_VALID and the error values, so a check for
	/// validity needs to compare against 2, not just rule out the errors.
	/// </summary>
	TOKEN_ROT_NOT_APPLICABLE = 1,
	TOKEN_VALID = 2,
	TOKEN_ERROR_MISSING = 3,
	TOKEN_ERROR_PARSE_FAILED = 4,
	TOKEN_ERROR_EXPIRED = 5,
	TOKEN_ERROR_JWKS_FETCH_FAILED = 6,
	TOKEN_ERROR_SIGNATURE_INVALID = 7,
	TOKEN_ERROR_CERTIFICATE_REVOKED = 8,
}
#endregion

}
