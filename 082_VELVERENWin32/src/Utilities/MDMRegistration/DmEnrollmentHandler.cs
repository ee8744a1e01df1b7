/*
 * Reads and edits the Windows MDM enrollment state in the registry, and wraps the native device
 * registration calls. Many lookups start from GetEnrollmentGuid, which picks the first OMADM
 * account whose matching Enrollments entry has state 1. That GUID then locates the UPN, SID,
 * certificate search criteria, server ID and sync address. Certificate subject strings are split
 * on "::" to get the UDID key, host name and OTA, and the OTA falls back to a stored server list.
 * Registration runs on a separate thread that the caller joins, and the user UPN comes either from
 * whoami or from an IPC request. Most errors are logged and turned into null, empty, false or a
 * failure code.
 */
using System;
using System.Diagnostics;
using System.Net;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Extensions;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Win32Agent.Common.Error;


namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    /// <inheritdoc />
    public class DmEnrollmentHandler : IDmEnrollmentHandler
    {
        #region Member Variables

        /// <summary>
        /// Value name that GetMdmServerList reads first under EnrollmentCertSubjectPath; the OMADM
        /// account address is the fallback.
        /// </summary>
        private const string ServerListName = "ServerList";
        /// <summary>
        /// Each enrollment lives at EnrollmentsKeyPath\{guid}, and that GUID is also a subkey name
        /// under AccountsKeyPath; GetEnrollmentGuid relies on this pairing.
        /// </summary>
        private const string EnrollmentsKeyPath = @"SOFTWARE\Microsoft\Enrollments";
        private const string EnrollmentStateKeyName = "EnrollmentState";
        private const string AccountsKeyPath = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts";
        /// <summary>
        /// Read from the account's Protected subkey and URL-decoded to form the certificate subject
        /// that DecodeUdidKey, GetHostName and GetOTA split.
        /// </summary>
        private const string CertKeyName = "SslClientCertSearchCriteria";
        private const string ServerIdKeyName = "ServerId";
        /// <summary>
        /// The only non-empty ServerId that IsDeviceThirdPartyManaged treats as not third-party; a
        /// missing or empty ServerId also counts as not third-party.
        /// </summary>
        private const string ServerIdKeyValue = "LanvaRenMDM";
        /// <summary>
        /// Value under the account's Protected\AddrInfo subkey that holds the sync address;
        /// GetEnrollmentToken takes the token from its path, and GetMdmServerAddress returns it for
        /// the server list.
        /// </summary>
        private const string MdmServerAddressKeyName = "Addr";
        private const string EnrollmentCertSubjectPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MDM\Lanvaren";
        /// <summary>
        /// Compared with EnrollmentState using an ordinal case-insensitive match; only an entry
        /// whose state reads as this value counts as the active enrollment.
        /// </summary>
        private const string EnrollmentStatus = "1";
        /// <summary>
        /// Written or created by UpdateServerNameRegistry; nothing in this class reads it back.
        /// </summary>
        private const string ServerNameKey = @"SOFTWARE\LANVAREN\BEACON\CONSOLE SETTINGS"; 
        private const string ServerNameKeyName = "Server";
        /// <summary>
        /// Native MDM calls go through this wrapper: the registered check, the allowed check, the
        /// external-management flag and the registration itself.
        /// </summary>
        private readonly IRegistrationWrapper registrationWrapper;
        /// <summary>
        /// Most registry reads and writes go through this manager, starting from the key that
        /// OpenBaseKey returns. GetValueFromRegistry and GetMdmServerAddress also call methods
        /// directly on the key objects they get back.
        /// </summary>
        private readonly IRegistryManager registryManager;
        /// <summary>
        /// Supplies the process that GetCurrentUserUpn uses to run whoami /upn.
        /// </summary>
        private readonly IAwProcessFactory awProcessFactory;
        private readonly ILogger<DmEnrollmentHandler> logger;
        private readonly IDomainAccountHelper domainAccountHelper;
        /// <summary>
        /// Used by FetchUpnAsync to ask another process for the UPN over IPC rather than running
        /// whoami locally.
        /// </summary>
        private readonly IIpcHelper ipcHelper;
        #endregion

        /// <inheritdoc />
        public DmEnrollmentHandler(IRegistrationWrapper registrationWrapper, IRegistryManager registryManager, IAwProcessFactory awProcessFactory, 
                                    ILogger<DmEnrollmentHandler> logger, IDomainAccountHelper domainAccountHelper, IIpcHelper ipcHelper)
        {
            // Dependencies are stored as given; none is checked for null here.
            this.registrationWrapper = registrationWrapper;
            this.registryManager = registryManager;
            this.awProcessFactory = awProcessFactory;
            this.logger = logger;
            this.domainAccountHelper = domainAccountHelper;
            this.ipcHelper = ipcHelper;
        }
        /// <summary>
        /// This method check if the device is MDM managed or not
        /// Call this method for Entitlement and Sync commands only before calling RegisterDevice
        /// For other commands where we may not want to ask for admin privilege too (Heartbeat etc),
        /// we don't want to call RegisterDevice (because calls ReplaceDmUpn), 
        /// hence calling this method instead 
        /// </summary>
        /// <returns> True if device is MDM Managed, false otherwise </returns>
       public bool IsDmClientEnrolled()
        {
            // Any exception from the native check is logged and reported as not enrolled, so
            // callers cannot tell a failure apart from a device with no MDM enrollment.
            try
            {
                bool isRegistered;
                // A 200-character buffer for the provider ID, with its capacity passed as the
                // buffer size; only the boolean result is used, not the ID written into the
                // buffer.
                var registeredDeviceProviderId = new StringBuilder(200);
                registrationWrapper.IsDeviceRegisteredWithManagement(out isRegistered, registeredDeviceProviderId.Capacity, registeredDeviceProviderId);
                logger.LogDebug("DM client Enrollment status - {isRegistered}.", isRegistered);
                return isRegistered;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while checking DM Client Enrollment.");
                return false;
            }
        }

        /// <inheritdoc />
        public DmEnrollmentCode RegisterDeviceWithManagement(string upn, string mdmServiceUri, string accessToken)
        {
            // Starts as Success but is overwritten by the worker thread before Join returns,
            // because RegisterDevice catches its own exceptions and returns a code on every path.
            DmEnrollmentCode code = DmEnrollmentCode.Success;
            var thread = new Thread(() =>
            {
                code = RegisterDevice(upn, mdmServiceUri, accessToken);
            });
            // Join blocks the calling thread until registration finishes, so this method is
            // synchronous; Join also makes the thread's write to code visible here.
            thread.Start();
            thread.Join();
            return code;
        }

        private DmEnrollmentCode RegisterDevice(string upn, string mdmServiceUri, string accessToken)
        {

            try
            {
                bool isManagementRegistrationAllowed;
                // Queried first because, when registration is not allowed, the external-management
                // flag is cleared before registration is attempted.
                registrationWrapper.IsManagementRegistrationAllowed(out isManagementRegistrationAllowed);
                logger.LogDebug("Management Registration Allowed {isManagementRegistrationAllowed}", isManagementRegistrationAllowed);
                if (!isManagementRegistrationAllowed)
                {
                    //workaround: we are getting 0x80180023 (CertFlowNotEnabled) despite it's being non-prod envirionment
                    //Using workaround to return the return code as 0x0
                    registrationWrapper.SetManagedExternally(false);
                }
                // The native integer result is cast straight to DmEnrollmentCode; a value with no
                // defined member still casts without error.
                DmEnrollmentCode ret = (DmEnrollmentCode) registrationWrapper.RegisterDeviceWithManagement(upn, mdmServiceUri, accessToken);
                logger.LogDebug("MDM Registration return code {enrollmentCode} Description {Description}", ret, ret.GetDescription());
                return ret;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Register Device with management failed.");
                // Any exception becomes a fixed unknown-error code, so the caller gets a code and
                // never an exception.
                return DmEnrollmentCode.MenrollEDeviceUnknownError;
            }
        }

        /// <inheritdoc />
        public async Task ReplaceDmUpnAsync(string userEmailId)
        {
            try
            {
                // Whitespace-only input is rejected too; nothing is written and the task completes
                // normally.
                if (string.IsNullOrWhiteSpace(userEmailId))
                {
                    logger.LogError("User Email Id is Empty.Skipping UPN Replacement.");
                    return;
                }

                // Only the active enrollment (state 1) is edited; if no account matches, only an
                // error is logged.
                var guid = GetEnrollmentGuid();
                if (!string.IsNullOrEmpty(guid))
                {
                    using var localMachineKey = registryManager.OpenBaseKey();
                    // Opened writable because the UPN may be set below; a missing key ends the
                    // method without logging.
                    using var guidKey = registryManager.OpenSubKey(localMachineKey, $@"{EnrollmentsKeyPath}\{guid}", true);
                    if (guidKey == null)
                    {
                        return;
                    }

                    // When the enrollment has a stored SID, its UPN is overwritten with the given
                    // address. Without a SID, the UPN is replaced only when one already exists and
                    // the device is domain joined, and then with the UPN fetched over IPC, not
                    // with userEmailId.
                    if (registryManager.GetValue(guidKey, "SID") != null)
                    {
                        logger.LogDebug("Replacing DMUpn");
                        registryManager.SetValue(guidKey, "UPN", userEmailId);
                    }
                    else
                    {
                        if ((registryManager.GetValue(guidKey, "UPN") != null) && domainAccountHelper.IsDeviceDomainJoined())
                        {
                            // The using declarations last until the end of the enclosing block, so
                            // the registry key stays open across this await.
                            string upn = await FetchUpnAsync("/upn").ConfigureAwait(false);

                            // FetchUpnAsync returns empty on failure, which leaves the existing
                            // UPN in place.
                            if (!string.IsNullOrWhiteSpace(upn))
                            {
                                logger.LogDebug("Replacing DMUpn with current user UPN");
                                registryManager.SetValue(guidKey, "UPN", upn);
                            }
                        }
                    }
                }
                else
                {
                    logger.LogError("DM Enrollment GUID not found. Replacement of UPN failed.");
                }
            }
            catch (Exception e)
            {
                // Every failure, including IPC and registry errors, is logged and swallowed, so
                // the task still completes successfully.
                logger.LogError(e, "Replacement of UPN failed.");
            }
        }
        /// <inheritdoc />
        public bool ReplaceDmSid(string sid)
        {
            try
            {
                // Returns false for an empty SID, no active enrollment or an exception. It returns
                // true both when the SID was written and when there was no SID to replace, so true
                // does not mean a change was made.
                if (string.IsNullOrWhiteSpace(sid))
                {
                    logger.LogError("User SID is Empty. Skipping SID Replacement.");
                    return false;
                }

                var guid = GetEnrollmentGuid();
                if(string.IsNullOrWhiteSpace(guid))
                {
                    logger.LogError("DM Enrollment GUID not found. Replacement of SID failed.");
                    return false;
                }

                using (var localMachineKey = registryManager.OpenBaseKey())
                using (var guidKey = registryManager.OpenSubKey(localMachineKey, $@"{EnrollmentsKeyPath}\{guid}", true))
                {
                    // Only an existing SID value is overwritten; a SID is never added to an
                    // enrollment that lacks one.
                    if (guidKey == null || registryManager.GetValue(guidKey, "SID") == null)
                    {
                        logger.LogWarning("SID string not found in DM enrollment registry, unable to replace SID.");
                        return true;
                    }

                    registryManager.SetValue(guidKey, "SID", sid);
                    logger.LogInformation("DM Enrollment SID replaced to {sid}", sid);
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Replacement of SID failed.");
                return false;
            }
        }

        /// <inheritdoc />
        public string DecodeUdidKey(string certSubject)
        {
            try
            {
                // it is enough to just get the Udid key in most cases
                // mimicking thdJ with thdK => TempHubDecodeJ,TempHubDecodeK

                //the certificate subject looks something like lgu="762F8E81-6E44-434B-BE0F-E9E39E5149A9::%9V{Hjxipwq{%7DuW8Hwigm"
                // what we need is the substring post :: and we have to reverse it - get it in reverse order

                var strings = certSubject.Split(new[] { "::" }, StringSplitOptions.None);
                // The encoded part is whatever lies between the first and second "::". A subject
                // without "::" yields null, and a null subject throws inside the try, which is
                // logged and also gives null.
                if (strings.Length < 2)
                {
                    return null;
                }
                // The encoded part is halved, each half is reversed on its own, and the two are
                // joined. For "id::abcdef", length 6 gives "abc" and "def", which reverse to "cba"
                // and "fed", so the result is "cbafed". For an odd length such as "abcde", both
                // halves take 2 characters ("ab", "cd"), and the last character is not used.
                var length = strings[1].Length;
                var fJPart = strings[1].Substring(0, length / 2);
                var fKPart = strings[1].Substring(length / 2, length / 2);

                // Catches an encoded part shorter than two characters, where a half would be
                // empty.
                if (string.IsNullOrEmpty(fJPart) || string.IsNullOrEmpty(fKPart))
                {
                    return null;
                }
                var tempHubDecodeJ = new string((fJPart).Reverse().ToArray());
                var tempHubDecodeK = new string((fKPart).Reverse().ToArray());

                return tempHubDecodeJ + tempHubDecodeK;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error Getting Udid Key");
                return null;
            }
        }

        /// <inheritdoc />
        public string GetEnrollmentCertificateSubject()
        {
            try
            {
                logger.LogDebug("Fetching Enrollment Certificate Subject for Windows device.");
                var guid = GetEnrollmentGuid();
                if (!string.IsNullOrWhiteSpace(guid))
                {

                    using var localMachineKey = registryManager.OpenBaseKey();
                    // Opened read-only; the search criteria are stored URL-encoded under the
                    // account's Protected subkey.
                    using var protectedKey = registryManager.OpenSubKey(localMachineKey, $@"{AccountsKeyPath}\{guid}\Protected");
                    if (protectedKey != null)
                    {
                        var certKeyValue = registryManager.GetValue(protectedKey, CertKeyName);
                        if (certKeyValue != null && !string.IsNullOrEmpty(certKeyValue.ToString()))
                        {
                            // URL-decoding turns percent escapes back into characters before other
                            // methods split the subject on "::".
                            return WebUtility.UrlDecode(certKeyValue.ToString());
                        }
                    }
                }
                // Reached when there is no active GUID, no Protected key or an empty value. The
                // same error code is logged in the exception path, which adds the exception text,
                // and both paths fall through to return null.
                var error = HubErrorResponse.Create(ErrorCode.AW_THD_CERTIFICATE_INSTALL_FAILED.GetVal(),
                    ErrorCode.AW_THD_CERTIFICATE_INSTALL_FAILED.GetFriendlyErrMsg(), MethodBase.GetCurrentMethod().Name, null, "");
                logger.LogError("{error}", error.ToString());
            }
            catch (Exception e)
            {
                var error = HubErrorResponse.Create(ErrorCode.AW_THD_CERTIFICATE_INSTALL_FAILED.GetVal(),
                            ErrorCode.AW_THD_CERTIFICATE_INSTALL_FAILED.GetFriendlyErrMsg(), MethodBase.GetCurrentMethod().Name, e.ToString(), "");
                logger.LogError("{error}", error.ToString());
            }
            return null;
        }

        /// <inheritdoc />
        public string GetHostName(string certSubject)
        {
            // Needs at least three "::" parts. The third part is the host, cut at the first '&':
            // "id::key::srv01&x=1" gives "srv01". There is no try here, so a null subject throws
            // to the caller.
            var strings = certSubject.Split(new[] { "::" }, StringSplitOptions.None);
            if(strings.Length <= 2)
            {
                return null;
            }
            return (strings[2].IndexOf('&') > -1) ? strings[2].Split('&')[0] : strings[2];
        }

        /// <inheritdoc />
        public string GetOTA(string certSubject)
        {
            var ota = string.Empty;
            // The fourth "::" part is the OTA, cut at the first '&': "a::b::c::t1&x" gives "t1".
            // When that part is missing or empty, the OTA comes from the server list, which may
            // return empty or let a registry exception through.
            var strings = certSubject.Split(new[] { "::" }, StringSplitOptions.None);
            if (strings.Length > 3)
            {
                ota = (strings[3].IndexOf('&') > -1) ? strings[3].Split('&')[0] : strings[3];
            }

            if(string.IsNullOrEmpty(ota))
            {
                ota = GetOTAFromServerList();
            }

            return ota;
        }

        /// <inheritdoc />
        public string GetUdidFromRegistry()
        {
            try
            {
                // Checks two sources in order: HubDeviceClientId under EnrollmentStatus, then the
                // OMADM DeviceClientId. The first non-blank value wins; if both are blank or an
                // error occurs, the result is an empty string, not null.
                using (var localMachineKey = registryManager.OpenBaseKey())
                using (var udidKey = registryManager.OpenSubKey(localMachineKey, @"SOFTWARE\LANVAREN\EnrollmentStatus"))
                {
                    var udidValue = registryManager.GetValue<string>(udidKey, "HubDeviceClientId");
                    if (!String.IsNullOrWhiteSpace(udidValue))
                    {
                        return udidValue;
                    }

                    using (var dmUdidKey = registryManager.OpenSubKey(localMachineKey, @"SOFTWARE\Microsoft\Provisioning\OMADM\MDMDeviceID"))
                    {
                        var deviceClientId = registryManager.GetValue<string>(dmUdidKey, "DeviceClientId");
                        if (!String.IsNullOrWhiteSpace(deviceClientId))
                        {
                            return deviceClientId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error fetching UDID from registry");
            }
            return string.Empty;
        }

        /// <inheritdoc />
        public string GetEnrollmentToken()
        {
            try
            {
                var syncAddressDm = string.Empty;
                var guid = GetEnrollmentGuid();
                if (!string.IsNullOrWhiteSpace(guid))
                {
                    
                    var localMachineKey = registryManager.OpenBaseKey();
                    // The sync address is read from the Protected\AddrInfo subkey of the active
                    // enrollment's account.
                    var protectedKey = registryManager.OpenSubKey(localMachineKey, $@"{AccountsKeyPath}\{guid}\Protected\AddrInfo");
                    if (protectedKey != null)
                    {
                        var serverAddressValue = registryManager.GetValue(protectedKey, MdmServerAddressKeyName);
                        if (serverAddressValue != null)
                        {
                            syncAddressDm = serverAddressValue.ToString();
                        }
                    }
                }

                if (string.IsNullOrWhiteSpace(syncAddressDm))
                {
                    logger.LogError("Failed to fetch DM Sync URL.");
                    return string.Empty;
                }
                logger.LogDebug("DM Enrollment Sync Address found. {syncAddressDm}", syncAddressDm);
                
                var enrollmentCode = syncAddressDm.Split('/').Skip(6).FirstOrDefault();
                
                if (!String.IsNullOrWhiteSpace(enrollmentCode))
                {
                    return enrollmentCode;
                }

                logger.LogError("Failed to fetch Enrollment Token.");
                return string.Empty;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Fetch Enrollment Token.");
                return string.Empty;
            }
        }

        /// <inheritdoc />
        public void DeleteEnrollmentRegistryKeys()
        {
            logger.LogDebug("Deleting residual registry keys from previous enrollments.");

            try
            {
                // Cleanup is skipped only when the native check reports enrollment and an active
                // GUID exists; an enrolled device with no state-1 account is still cleaned.
                if (IsDmClientEnrolled() && !string.IsNullOrEmpty(GetEnrollmentGuid()))
                {
                    logger.LogDebug("Skipping residual registry key cleanup as this device is still MDM managed.");
                    return;
                }

                using var localMachineKey = registryManager.OpenBaseKey();
                // Opened writable so that each account subkey tree can be removed, whatever its
                // enrollment state.
                using var accountsKey = registryManager.OpenSubKey(localMachineKey, AccountsKeyPath, true);
                if (accountsKey != null)
                {
                    // GetSubKeyNames returns an array taken before the loop, so deleting subkeys
                    // while looping does not disturb the iteration.
                    foreach (var subKeyName in registryManager.GetSubKeyNames(accountsKey))
                        registryManager.DeleteSubKeyTree(accountsKey, subKeyName, true);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to delete residual enrollment registry keys.");
            }
        }

        /// <inheritdoc />
        public bool CheckDmEnrollment()
        {
            var enrollmentGuid = GetEnrollmentGuid();
            // Evaluated left to right with short-circuiting. With no GUID, the result is false
            // without calling the native check, and the third-party lookup runs only for an
            // enrolled device. Registry exceptions from IsDeviceThirdPartyManaged are not caught
            // here.
            return !string.IsNullOrEmpty(enrollmentGuid) && IsDmClientEnrolled() && !IsDeviceThirdPartyManaged(enrollmentGuid);
        }

        /// <inheritdoc />
        public bool IsDeviceThirdPartyManaged(string enrollmentGuid)
        {
            if(string.IsNullOrEmpty(enrollmentGuid))
            {
                return false;
            }

            // Third-party means the Protected subkey holds a non-empty ServerId that differs from
            // ServerIdKeyValue in an ordinal, case-sensitive comparison. A missing key, a missing
            // value or an empty value all count as not third-party.
            var localMachineKey = registryManager.OpenBaseKey();
                    var protectedKey = registryManager.OpenSubKey(localMachineKey, $@"{AccountsKeyPath}\{enrollmentGuid}\Protected");
                    if (protectedKey != null)
                    {
                        var serverIdValue = registryManager.GetValue(protectedKey, ServerIdKeyName);
                        if (serverIdValue != null && !string.IsNullOrEmpty(serverIdValue.ToString()))
                        {
                            var serverId = serverIdValue.ToString(); 
                            if (serverId != ServerIdKeyValue)
                                return true;
                        }
                    }
            return false;
        }

        /// <inheritdoc />
        public void UpdateServerNameRegistry(string hostName)
        {
            using var localMachineKey = registryManager.OpenBaseKey();
            // Opens the settings key for writing, or creates it when absent, so the value can be
            // set even when the key does not yet exist; exceptions reach the caller.
            using var settingsKey = registryManager.OpenSubKey(localMachineKey, ServerNameKey, true) ?? registryManager.CreateSubKey(localMachineKey, ServerNameKey);
            registryManager.SetValue(settingsKey, ServerNameKeyName, hostName);
        }

        /// <inheritdoc />
        public string GetEnrollmentGuid()
        {
            try
            {
                using (var localMachineKey = registryManager.OpenBaseKey())
                using (var accountsKey = registryManager.OpenSubKey(localMachineKey, AccountsKeyPath))
                {
                    if (accountsKey != null)
                    {
                        // An empty Accounts key is logged as information, not as an error.
                        var subKeyNames = registryManager.GetSubKeyNames(accountsKey);
                        if (subKeyNames.Length == 0)
                        {
                            logger.LogInformation("No Accounts key exists. Not a DM enrollment flow.");
                            return null;
                        }
                        // Accounts are tried in the order GetSubKeyNames returns them, and the
                        // first whose Enrollments entry has EnrollmentState 1 wins; accounts
                        // without a matching Enrollments key are skipped. For accounts A and B
                        // with states 3 and 1, the result is B.
                        foreach (var subKeyName in subKeyNames)
                        {
                            using (var enrollmentsKey = registryManager.OpenSubKey(localMachineKey, $@"{EnrollmentsKeyPath}\{subKeyName}"))
                            {
                                if (enrollmentsKey != null)
                                {
                                    var enrollmentState = registryManager.GetValue(enrollmentsKey, EnrollmentStateKeyName);
                                    if (enrollmentState != null && enrollmentState.ToString().Equals(EnrollmentStatus, StringComparison.OrdinalIgnoreCase))
                                    {
                                        return subKeyName;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors and a missing Accounts key both end in null, the same as having no active
                // enrollment; every caller in this class treats null or empty as not enrolled.
                logger.LogError(e, "Failed to Fetch DM Enrollment guid through registry");
            }

            return null;
        }

        /// <inheritdoc />
        public string GetEnrollmentTypeFromRegistry()
        {
            try
            {
                // The value comes from the active enrollment's Enrollments key. Null means there
                // is no active enrollment, no key or no such value.
                var enrollmentType = GetOmadmDetailsFromRegistry("EnrollmentType");
                return enrollmentType;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to fetch OMADM enrollment type from registry.");
            }

            return null;
        }

        /// <inheritdoc />
        public string GetEnrollmentUserSidFromRegistry()
        {
            try
            {
                // Same lookup as the enrollment type, but for the SID value; exceptions are logged
                // and give null.
                var enrollmentUserSid = GetOmadmDetailsFromRegistry("SID");
                return enrollmentUserSid;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to fetch current enrolled user SID from OMADM enrollments registry.");
            }
            return null;
        }

        /// <inheritdoc />
        public bool CheckCurrentUpnWithEnrolledUpn()
        {
            try
            {
                // The enrolled UPN comes from the registry, and the other comes from whoami /upn
                // for the account running this process. They are compared ignoring case; if either
                // is missing or empty, the result is false, as it is on any exception.
                var upn = GetOmadmDetailsFromRegistry("UPN");
                var currentUserUpn = GetCurrentUserUpn();
                if (!string.IsNullOrEmpty(currentUserUpn) && !string.IsNullOrEmpty(upn))
                {
                    var result = upn.Equals(currentUserUpn, StringComparison.OrdinalIgnoreCase);
                    logger.LogDebug("CheckCurrentUpnWithEnrolledUpn result: {Result}", result);
                    return result;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error occured while checking enrolled user upn");
            }
            return false;
        }

        /// <inheritdoc />
        public string GetEnrolledUserEmailFromRegistry()
        {
            try
            {
                // The stored UPN is returned as the email; a missing value or an error gives an
                // empty string, never null.
                var emailOrUpn = GetOmadmDetailsFromRegistry("UPN");
                logger.LogInformation("User Email is user UPN.");
                return emailOrUpn ?? string.Empty;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error occured while checking enrolled user upn");
            }
            return string.Empty;
        }

        private string GetCurrentUserUpn()
        {
            try
            {
                IAwProcess process = awProcessFactory.GetNewAwProcessInstance();
                // whoami runs from the system directory, hidden and without a shell. Reading
                // StandardOutput requires UseShellExecute false and RedirectStandardOutput true.
                ProcessStartInfo processStartInfo = new()
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    FileName = Path.Combine(Environment.SystemDirectory, "whoami"),
                    Arguments = "/upn"
                };
                // If the process fails to start, an error is logged and null is returned;
                // otherwise ReadToEnd blocks until the process closes its output.
                var result = process.Start(processStartInfo);

                if (result)
                {
                    // output string appends with a \n, hence trim
                    return process.StandardOutput.ReadToEnd().Trim();
                }
                logger.LogError("Failed to start process to get User UPN");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error Occured while finding UPN");
            }
            return null;
        }
        

        /// <summary>
        /// Shared by the enrollment type, SID and UPN getters. It resolves the active GUID, opens
        /// that GUID's Enrollments key read-only and returns the named value as a string, or null
        /// at any missing step. Exceptions are not caught here and reach those getters.
        /// </summary>
        private string GetOmadmDetailsFromRegistry(string valueName)
        {   
            var enrollmentGuid = GetEnrollmentGuid();
            logger.LogDebug("GetOmadmDetailsFromRegistry: {enrollmentGuid}", enrollmentGuid);
            if (!string.IsNullOrWhiteSpace(enrollmentGuid))
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var registryKey = registryManager?.OpenSubKey(localMachineKey, $@"{EnrollmentsKeyPath}\{enrollmentGuid}");
                if (registryKey != null)
                {
                    var keyValue = registryManager.GetValue(registryKey, valueName);
                    return keyValue?.ToString();
                }
            }
            else
            {
                logger.LogInformation("Enrollment Guid is null or empty.");
            }
            return null;
        }
        private string GetOTAFromServerList()
        {
            var ota = string.Empty;
            logger.LogDebug("Fetching OTA from Server List.");
            // This call sits outside the try below, so an exception rethrown by
            // GetMdmServerAddress passes through this method to GetOTA's caller.
            var serverList = GetMdmServerList();

            if(string.IsNullOrWhiteSpace(serverList))
            {
                logger.LogDebug("Server List not found.");
                return ota;
            }

            logger.LogDebug("Server List found.");
            try
            {
                var serverListItems = serverList.Split('/');

                ota = serverListItems[serverListItems.Length - 2].Equals("OTA") ? serverListItems[serverListItems.Length - 1] : string.Empty;
                return ota;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception while fetching OTA from the certificate.");
            }
            return ota; 
        }

        private string GetMdmServerList()
        {
            logger.LogDebug("Fetching MDM Server List.");
            // The ServerList value is preferred; the first OMADM account's Addr is used only when
            // that value is absent or unreadable. Either result is URL-decoded, and when neither
            // exists the result is empty.
            var serverList = GetValueFromRegistry(EnrollmentCertSubjectPath, ServerListName);
            if (serverList == null)
            {
                logger.LogDebug("Server List not found");
                logger.LogDebug("Checking for server address in windows 10 registry path");
                serverList = GetMdmServerAddress(AccountsKeyPath, MdmServerAddressKeyName);
                if(serverList == null)
                {
                    return string.Empty;
                }
            }
            logger.LogDebug("Server List found.");
            return WebUtility.UrlDecode(serverList);
        }

        private string GetValueFromRegistry(string keyPath, string keyName)
        {
            try
            {
                using var localMachineKey = registryManager.OpenBaseKey();
                using var userKey = registryManager.OpenSubKey(localMachineKey, keyPath);

                if (userKey != null)
                {
                    // The value kind picks the conversion. Strings are taken as they are, and
                    // binary data becomes hyphen-separated hex pairs, so bytes 0x0A and 0xFF give
                    // "0A-FF". Anything else goes through ToString, so a DWORD of 5 gives "5".
                    var resultKind = registryManager.GetValueKind(userKey, keyName);

                    string returnValue;

                    switch (resultKind)
                    {
                        case RegistryValueKind.String:
                            returnValue = registryManager.GetValue(userKey, keyName).ToString();
                            break;

                        case RegistryValueKind.Binary:
                            returnValue = this.ConvertToString((byte[])userKey.GetValue(keyName));
                            break;

                        default:
                            returnValue = userKey.GetValue(keyName).ToString();
                            break;
                    }

                    return returnValue;
                }
            }
            catch
            {
                // Every exception produces null, which GetMdmServerList treats as an absent value
                // and answers from the fallback.
                return null;
            }

            return null;
        }

        private string ConvertToString(byte[] byteArray)
        {
            return BitConverter.ToString(byteArray);
        }

        private string GetMdmServerAddress(string keyPath, string keyName)
        {
            try
            {
                using var hkcu = registryManager.OpenBaseKey();
                using var baseKey = hkcu.OpenSubKey(keyPath);

                // Only the first account subkey under the given path is used, whatever its
                // enrollment state. For keyPath "A" with first subkey "G", the key opened is
                // "A\G\Protected\AddrInfo".
                if (baseKey != null && baseKey.GetSubKeyNames().Length > 0)
                {
                    logger.LogDebug("first registry sub directory: {SubKeyName} ", baseKey.GetSubKeyNames()[0]);
                    using var addrKey = hkcu.OpenSubKey(string.Format(keyPath + "\\{0}\\Protected\\AddrInfo", baseKey.GetSubKeyNames()[0]));


                    if (addrKey != null)
                    {
                        return addrKey.GetValue(keyName)?.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while fetching MDM Server Address.");
                // Unlike the other lookups, errors here are rethrown after logging, so they reach
                // the callers of GetMdmServerList.
                throw;
            }
            logger.LogError("MDM Server Address not found.");
            return null;
        }

        private async Task<string> FetchUpnAsync(string userAttribute)
        {
            try
            {
                // Sends a UpnDetails request whose only detail is the given attribute, such as
                // "/upn". A non-failed response is converted to a trimmed string; a failure or an
                // exception gives an empty string.
                var response = await ipcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.UpnDetails,
                    RequestObject = new IpcCustomObject { CustomObjectDetails = [userAttribute] }
                }).ConfigureAwait(false);

                if (!response.IsFailed)
                {
                    var upnValue = Convert.ToString(response.Response);
                    logger.LogDebug("Successfully retrieved User UPN via Ipc");
                    return upnValue.Trim();
                }

                logger.LogError("Failed to start process to get User UPN");
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error occurred while fetching UPN.");
            }

            return string.Empty;
        }
    }
}
