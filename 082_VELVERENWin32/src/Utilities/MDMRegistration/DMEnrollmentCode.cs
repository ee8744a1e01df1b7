/*
 * Gives names to the uint result codes of device-management enrollment, and each member carries a
 * DescriptionAttribute message that can be read through reflection. The members are grouped into
 * success, a datatype mismatch, paired generic server errors, additional enrollment errors,
 * display-string codes and custom codes. IRegistrationWrapper returns raw UInt32 results, which
 * can be cast straight to this type. IDmEnrollmentHandler.RegisterDeviceWithManagement and
 * INativeDmEnrollmentService.EnrollNativeClient return it directly.
 */
using System.ComponentModel;

namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    /// <summary>
    /// Backed by uint because nearly every value has the top bit set. For example, 0x80180001
    /// equals 2149056513, which is above int.MaxValue (2147483647), so an int-backed enum would
    /// reject the literal. Any uint can be cast to this type. A value with no member here has no
    /// name and no Description, and Enum.IsDefined returns false for it.
    /// </summary>
    public enum DmEnrollmentCode : uint
	{
		/// <summary>
		/// Success is 0, which is also default(DmEnrollmentCode), so an unassigned field and a zero
		/// result both read as Success.
		/// </summary>
		[Description("Dm Enrollment Success.")]
		Success = 0,

		/// <summary>
		/// Sits outside the regions, and its high part 0x8007 differs from the 0x8018 and 0x8019
		/// prefixes that most members use.
		/// </summary>
		[Description("The datatype does not match the expected datatype.")]
		EDatatypeMismatch = 0x8007065D,

		#region AADM2XMLGenericServerErrorCodes
		/// <summary>
		/// Generic server errors come in pairs: an Mregister member with prefix 0x8019 and an
		/// Menroll member with prefix 0x8018, sharing the low value and the message. For example,
		/// 0x80190002 and 0x80180002 differ by exactly 0x10000. The message alone therefore cannot
		/// tell which member of a pair was returned.
		/// </summary>
		[Description("Invalid Schema, Message Format Error from server.")]
		MregisterEDeviceMessageFormatError = 0x80190001,
		[Description("Invalid Schema , Message Format Error from server.")]
		MenrollEDeviceMessageFormatError = 0x80180001,
		[Description("Server failed to authenticate the user.")]
		MregisterEDeviceAuthenticationError = 0x80190002,
		[Description("Server failed to authenticate the user.")]
		MenrollEDeviceAuthenticationError = 0x80180002,
		[Description("The user is not authorized to enroll.")]
		MregisterEDeviceAuthorizationError = 0x80190003,
		[Description("The user is not authorized to enroll.")]
		MenrollEDeviceAuthorizationError = 0x80180003,
		[Description("The user has no permission for the certificate template or the certificate authority is unreachable.")]
		MregisterEDeviceCertifcaterequestError = 0x80190004,
		[Description("The user has no permission for the certificate template or the certificate authority is unreachable.")]
		MenrollEDeviceCertifcaterequestError = 0x80180004,
		[Description("There was a failure at the management server, such as a database access error.")]
		MregisterEDeviceConfigmgrserverError = 0x80190005,
		[Description("There was a failure at the management server, such as a database access error.")]
		MenrollEDeviceConfigmgrserverError = 0x80180005,
		[Description("There was an unhandled exception on the server.")]
		MregisterEDeviceInternalserviceError = 0x80190006,
		[Description("There was an unhandled exception on the server.")]
		MenrollEDeviceInternalserviceError = 0x80180006,
		[Description("There was an unhandled exception on the server.")]
		MregisterEDeviceInvalidsecurityError = 0x80190007,
		[Description("There was an unhandled exception on the server")]
		MenrollEDeviceInvalidsecurityError = 0x80180007,
		[Description("Unknown server error.")]
		MregisterEDeviceUnknownError = 0x80190008,
		[Description("Unknown server error.")]
		MenrollEDeviceUnknownError = 0x80180008,
		#endregion

		#region AADM2XMLAdditionalErrorCodes
		/// <summary>
		/// The additional codes begin with the last Mregister and Menroll pair. From 0x8018000A
		/// onward, only 0x8018 values appear, each with its own message.
		/// </summary>
		[Description("Another enrollment operation is currently underway.")]
		MregisterERegistrationInProgress = 0x80190009,
		[Description("Another enrollment operation is currently underway.")]
		MenrollEEnrollmentInProgress = 0x80180009,
		[Description("The device is already enrolled.")]
		MenrollEDeviceAlreadyEnrolled = 0x8018000A,
		[Description("The device is not enrolled.")]
		MenrollEDeviceNotEnrolled = 0x8018000B,
		[Description("During discovery the sec cert date was invalid.")]
		MenrollEDiscoverySecCertDateInvalid = 0x8018000D,
		[Description("A password is needed, but was not supplied.")]
		MenrollEPasswordNeeded = 0x8018000E,
		[Description("An error occurred during WAB enrollment.")]
		MenrollEWabError = 0x8018000F,
		[Description("A network error occurred, such as DNS or a network timeout.")]
		MenrollEConnectivity = 0x80180010,
		[Description("The SSL cert was not valid.")]
		MenrollEInvalidsslcert = 0x80180012,

		#endregion

		#region EnrollmentDisplayString
		/// <summary>
		/// Display-string codes continue the 0x8018 sequence from 0x80180013. Several of their
		/// messages also say whether the user or an admin can resolve the error.
		/// </summary>
		[Description("The user has already enrolled too many devices. Delete or unenroll old ones to fix this error. Note that the user can resolve this error without admin assistance.")]
		MenrollEDevicecapreached = 0x80180013,
		[Description("A specific platform or version is not supported. The general fix for this error is to upgrade the device.")]
		MenrollEDevicenotsupported = 0x80180014,
		[Description("Mobile device management is generally not supported for this device - the user may call the admin, but will be unlikely to resolve this issue.")]
		MenrollENotsupported = 0x80180015,
		/// <summary>
		/// Carries the Mregister prefix but has the 0x8018 value 0x80180016, and it has no 0x8019
		/// counterpart.
		/// </summary>
		[Description("The device is attempting to renew, but the server rejected the request. Check time on device. The user may be able to resolve this error by re-enrolling.")]
		MregisterENoteligibletorenew = 0x80180016,
		[Description("Account is in maintenance; retry later. The user can retry later. However, the user may choose to call the admin to determine the maintenance schedule.")]
		MenrollEInmaintenance = 0x80180017,
		[Description("The license of user is in bad state blocking enrollment; the user will need to call the admin.")]
		MenrollEUserlicense = 0x80180018,
		[Description("The server rejected the Enrollment Data; the server may not be configured correctly.")]
		MenrollEEnrollmentdatainvalid = 0x80180019,
		[Description("The server requested HTTP rather than HTTP but it was not accepted.")]
		MenrollEInsecureredirect = 0x8018001A,
		[Description("An invalid operation was attempted, such trying to enroll the same device twice or unenroll an unknown device.")]
		MenrollEPlatformWrongState = 0x8018001B,
		[Description("The version of Windows installed on the client does not support this enrollment type.")]
		MenrollEPlatformLicenseError = 0x8018001C,
		[Description("An unknown error occurred on the client.")]
		MenrollEPlatformUnknownError = 0x8018001D,
		/// <summary>
		/// Provisioning failures run from 0x8018001E to 0x80180025, with one member for each
		/// component named in its message. 0x80180022 and 0x80180023 cover components that are
		/// unlisted or unspecified.
		/// </summary>
		[Description("Provisioning failed in the certificate store CSP.")]
		MenrollEProvCspCertstore = 0x8018001E,
		[Description("Provisioning failed in a W7/DMAcc CPP.")]
		MenrollEProvCspW7 = 0x8018001F,
		[Description("Provisioning failed in a DM client CSP.")]
		MenrollEProvCspDmclient = 0x80180020,
		[Description("Provisioning failed in a Passport for Work CSP.")]
		MenrollEProvCspPfw = 0x80180021,
		[Description("Provisioning failed in a CSP not listed above.")]
		MenrollEProvCspMisc = 0x80180022,
		[Description("Provisioning failed, but a specific CSP is not indicated.")]
		MenrollEProvUnknown = 0x80180023,
		[Description("When attempting to bind the public cert/private key, the public cert was not found.")]
		MenrollEProvSslcertnotfound = 0x80180024,
		[Description("Provisioning failed in the EnterpriseAppManagement CSP.")]
		MenrollEProvCspAppmgmt = 0x80180025,
		[Description("Mobile Device Management was blocked, possibly by Group Policy or the SetManagedExternally function.")]
		MenrollEDeviceManagementBlocked = 0x80180026,
		[Description("Failed to create the private key.")]
		MenrollECertpolicyPrivatekeycreationFailed = 0x80180027,
		[Description("Certificate Authentication was requested, but failed find a certificate to use.")]
		MenrollECertauthFailedToFindCert = 0x80180028,
		[Description("The server responded with HTTP 200, but the message was empty.")]
		MenrollEEmptyMessage = 0x80180029,
		[Description("The user canceled the operation.")]
		MenrollEUserCanceled = 0x80180030,
		[Description("Mobile Device Management is not configured.")]
		MenrollEMdmNotConfigured = 0x80180031,

		#endregion

		#region CustomErrorCodes
		/// <summary>
		/// Custom codes use several high parts: 0x8019, 0x8007, 0x8002 and 0x8009.
		/// MenrollConnectionFailureCustom (0x80192EFD) and CustomMDMServiceRegistrationError
		/// (0x80092EFD) share the low part 0x2EFD and differ only in the high part, so a match must
		/// use the full value.
		/// </summary>
		[Description("A connection with the server could not be established. Check Network connectivity/Proxy Settings.")]
		MenrollConnectionFailureCustom = 0x80192EFD,
		[Description("A connection with the server could not be established. Network Name Not resolved. Possibly because of Proxy/Firewall Settings.")]
		MenrollNetworkNameNotResolvedCustom = 0x80192EE7,
		[Description("Unknown Error. Possibly because of pending updates on the machine. Try Restarting the machine before proceeding.")]
		MenrollEPROPIDUNSUPPORTEDCustom = 0x80070490,
		[Description("internet timeout")]
		MenrollInternetConnectionTimeOutCustom = 0x80192EE2,
		[Description("Failed to parse server provisioning XML.")]
		MenrollProvisioningXmlParseErrorCustom = 0x80020005,
		[Description("Specified Account does not exist.")]
		MenrollAccountDoesNotExistCustom = 0x80070525,
		[Description("Native Client enrollment failed. Device could not receive response for MDM Service or Registration .")]
		CustomMDMServiceRegistrationError = 0x80092EFD,
		#endregion

	}

}
