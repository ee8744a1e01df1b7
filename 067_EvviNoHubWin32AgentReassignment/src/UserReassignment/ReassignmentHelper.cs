/*
 * Runs the agent side of reassigning a shared or staged Windows device to its enrolled user. It
 * keeps agent settings, HKLM registry values and user mappings in step with what the server
 * reports. GetEnrollmentUserDetailsAsync is the one path to the server;
 * IsStagingUserOnTheServerAsync and UpdateEnrolledUserDetailsAsync turn its JSON into the staging
 * mode, the staging-enabled flag, an optional DM UPN replacement and a saved user mapping. When an
 * update fails, ResetUserMappingAsync sets the isUserInfoRequestPending setting, and
 * CompletePendingUserInfoRequestAsync retries while that setting is true. Silent attempts are
 * counted in the AttemptLeft registry value, which UpdateRegistryForSilentAttempts writes,
 * SilentAttemptsLeft reads for EvaluateExecutionOfReassignmentAsync, and UpdateReassignmentKey
 * clears on completion.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public partial class ReassignmentHelper : IReassignmentHelper
    {
        private readonly IHelper helper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IDeviceActionQueueBusiness deviceActionQueueBusiness;
        private readonly IUserMapProvider userMapProvider;
        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly INetworkHelper networkHelper;
        private readonly IFetchAndSaveHmac hmacHelper;
        private readonly IUnifiedHandler unifiedHandler;
        /// <summary>
        /// The constructor does not null-check this handler. UpdateEnrolledUserDetailsAsync tests
        /// it before use, but IsStagingUserOnTheServerAsync calls it directly.
        /// </summary>
        private readonly IDmEnrollmentHandler enrollmentHandler;
        private readonly IApiWrapper apiWrapper;
        private readonly ILogger<ReassignmentHelper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReassignmentHelper"/> class.
        /// </summary>
        public ReassignmentHelper(
            IUnifiedHelper unifiedHelper,
            IHelper helper,
            IAgentSettingBusiness agentSettingBusiness,
            IDeviceActionQueueBusiness deviceActionQueueBusiness,
            IUserMapProvider userMapProvider,
            IRegistryManager registryManager,
            INetworkHelper networkHelper,
            IAgentSettingsHandler agentSettingsHandler,
            IFetchAndSaveHmac hmacHelper,
            IUnifiedHandler unifiedHandler,
            IDmEnrollmentHandler enrollmentHandler,
            IApiWrapper apiWrapper,
            ILogger<ReassignmentHelper> logger)
        {
            // Ten of the thirteen arguments go through Enforce.NotNull. unifiedHandler,
            // enrollmentHandler and apiWrapper are stored without that call.
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(deviceActionQueueBusiness, nameof(deviceActionQueueBusiness));
            Enforce.NotNull(userMapProvider, nameof(userMapProvider));
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(networkHelper, nameof(networkHelper));
            Enforce.NotNull(agentSettingsHandler, nameof(agentSettingsHandler));
            Enforce.NotNull(hmacHelper, nameof(hmacHelper));
            Enforce.NotNull(logger, nameof(logger));

            // The helper is stored in a public settable property, not a readonly field, so every
            // method below uses whatever instance was last assigned.
            this.UnifiedHelper = unifiedHelper;
            this.helper = helper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.deviceActionQueueBusiness = deviceActionQueueBusiness;
            this.userMapProvider = userMapProvider;
            this.registryManager = registryManager;
            this.networkHelper = networkHelper;
            this.agentSettingsHandler = agentSettingsHandler;
            this.hmacHelper = hmacHelper;
            this.unifiedHandler = unifiedHandler;
            this.enrollmentHandler = enrollmentHandler;
            this.apiWrapper = apiWrapper;
            this.logger = logger;
        }
    }

    #region Shared device code

    public partial class ReassignmentHelper
    {
        /// <summary>
        /// Every staging and enrollment-user call in this class goes through this property and
        /// reads it at call time. Replacing it changes the behaviour of an instance that is already
        /// built.
        /// </summary>
        public IUnifiedHelper UnifiedHelper { get; set; }

        /// <summary>
        /// These three members are plain pass-throughs to UnifiedHelper with no local caching, so
        /// each call reaches the underlying store.
        /// </summary>
        public Task<string> GetStagingUserSidAsync()
        {
            return UnifiedHelper.GetStagingUserSidAsync();
        }

        public Task<bool> IsEnrollmentUserIdentifiedAsync()
        {
            return UnifiedHelper.IsEnrollmentUserIdentifiedAsync();
        }

        public Task SetIsEnrollmentUserIdentifiedAsync(bool isEnrollmentUserIdentified)
        {
            return UnifiedHelper.SetIsEnrollmentUserIdentifiedAsync(isEnrollmentUserIdentified);
        }

        /// <summary>
        /// Returns null when the setting is missing, blank, in the wrong format, or when reading it
        /// throws. The value must match the pattern exactly, so a stamp with fractional seconds, or
        /// with an offset in place of the trailing Z, fails TryParseExact and also gives null.
        /// </summary>
        public async Task<DateTime?> TryGetInitialReassignmentAttemptDateTimeStampAsync()
        {
            try
            {
                var initialReassignmentAttemptDateTimeStamp = await agentSettingBusiness
                    .GetSettingsAsync("InitialReassignmentAttemptDateTimeStamp").ConfigureAwait(false);

                if (initialReassignmentAttemptDateTimeStamp != null
                    && !string.IsNullOrWhiteSpace(initialReassignmentAttemptDateTimeStamp.Value)
                    && DateTime.TryParseExact(
                        initialReassignmentAttemptDateTimeStamp.Value,
                        "yyyy-MM-ddTHH:mm:ssZ",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal,
                        out DateTime initialAttemptDateTimeStamp))
                {
                    return initialAttemptDateTimeStamp;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            return null;
        }

        /// <summary>
        /// Set only inside EvaluateExecutionOfReassignmentAsync, and only when the object GUID
        /// setting is true. Otherwise it keeps its previous value for the life of the instance.
        /// </summary>
        public bool IsOnlySilentAttempt { get; set; }

        public bool IsAttemptFromToastNotification { get; set; }

        /// <summary>
        /// Returns null when the setting or its value is missing. Otherwise the result is true only
        /// for the exact lowercase string "true", because string.Equals is ordinal and
        /// case-sensitive, so "True" reads as false.
        /// </summary>
        public async Task<bool?> IsObjectGuidPresentAsync()
        {
            var isObjectGuidPresent = await agentSettingBusiness.GetSettingsAsync("isObjectGuidPresent").ConfigureAwait(false);
            return isObjectGuidPresent?.Value?.Equals("true");
        }

        public async Task SetObjectGuidIsPresentAsync(bool? isObjectGuidPresent)
        {
            // A null argument is stored as "false", so a later IsObjectGuidPresentAsync returns
            // false rather than null. Writing lowercase keeps the value readable by the
            // case-sensitive check above.
            string guidPresent = isObjectGuidPresent != null ? (isObjectGuidPresent.Value ? "true" : "false") : "false";
            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel() { Key = "isObjectGuidPresent", Value = guidPresent });
        }

        /// <summary>
        /// Never throws. Empty or whitespace input, malformed JSON, or JSON whose root is not an
        /// object ends in the fallback entity below. Each field falls back on its own: a
        /// non-integer Status such as "abc" becomes Invalid and a non-integer EulaContentId becomes
        /// 0. Any integer Status is cast to the enum even if no member has that value.
        /// </summary>
        public ReassignmentResponseEntity ParseResponse(string authenticationResultResponse)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(authenticationResultResponse))
                {
                    var responseResult = JObject.Parse(authenticationResultResponse);
                    return new ReassignmentResponseEntity
                    {
                        Status = (SharedDeviceErrorCodes)(int.TryParse(responseResult?.SelectToken("Status")?.ToString(), out int parsedStatus) ? parsedStatus : (int)SharedDeviceErrorCodes.Invalid),
                        Message = responseResult?.SelectToken("Message")?.ToString() ?? string.Empty,
                        AWHMACKey = responseResult?.SelectToken("AWAuthenticationToken")?.ToString() ?? string.Empty,
                        EulaContentId = int.TryParse(responseResult?.SelectToken("EulaContentId")?.ToString(), out int parsedEulaId) ? parsedEulaId : 0,
                        EulaContent = responseResult?.SelectToken("EulaContent")?.ToString() ?? string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            // The fallback used for blank input and for any parse exception, so callers always get
            // a non-null entity with Status Invalid.
            return new ReassignmentResponseEntity
            {
                Status = SharedDeviceErrorCodes.Invalid,
                Message = string.Empty,
                AWHMACKey = string.Empty,
                EulaContentId = 0,
                EulaContent = string.Empty
            };
        }

        /// <summary>
        /// Unlike ParseResponse, this logs and then rethrows every exception, including JSON parse
        /// errors, so the caller sees the failure. A missing or empty AWHMACKey leaves the stored
        /// HMAC unchanged, since Convert.ToString turns a null token into an empty string.
        /// </summary>
        public async Task ReplaceHmacTokenAsync(string responseString)
        {
            try
            {
                var responseResult = JObject.Parse(responseString);
                string hmacKey = Convert.ToString(responseResult?.SelectToken("AWHMACKey"));
                if (!string.IsNullOrEmpty(hmacKey))
                {
                    await hmacHelper.SaveHmacAsync(hmacKey).ConfigureAwait(false);
                }
            }
            catch
            {
                logger.LogError("Failed to replace Hmac token.");
                throw;
            }
        }

        /// <summary>
        /// Writes the given SID into the SID value of the enrollment registry key whose name equals
        /// helper.GetOmadmEnrollmentGuid. A blank SID is only logged and returns without throwing.
        /// A missing GUID or a missing Enrollments key throws InvalidOperationException, which the
        /// outer catch logs a second time and rethrows.
        /// </summary>
        public void ReplaceSidForDmClient(string userSid)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(userSid))
                {
                    logger.LogError("Skipping replacement of SID, SID is emtpy/null");
                    return;
                }

                var dmEnrollmentGuid = helper.GetOmadmEnrollmentGuid();

                logger.LogDebug("Enrollment GUID : {enrollmentGuid} ", dmEnrollmentGuid);

                if (!string.IsNullOrEmpty(dmEnrollmentGuid))
                {
                    // Chooses the 64-bit view on 64-bit Windows so that a 32-bit process reaches
                    // the real HKLM keys instead of the WOW6432Node redirect. The same choice is
                    // repeated in every registry method below.
                    var hive = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                    using (var key = registryManager.OpenBaseKey(RegistryHive.LocalMachine, hive))
                    using (var enrollmentBaseKey = registryManager.OpenSubKey(key, "SOFTWARE\\Microsoft\\Enrollments"))
                    if (enrollmentBaseKey != null)
                    {
                        foreach (var enrollmentGuid in registryManager.GetSubKeyNames(enrollmentBaseKey))
                        {
                            // Subkey names are compared with case-sensitive string.Equals. If no
                            // subkey matches, nothing is written and no error is raised.
                            if (enrollmentGuid.Equals(dmEnrollmentGuid))
                            {
                                // The key is reopened with the writable flag because SetValue
                                // follows. The SID is replaced only when a SID value already
                                // exists, so an enrollment key without one is left as it is.
                                using (var regKey = registryManager.OpenSubKey(key, "SOFTWARE\\Microsoft\\Enrollments\\" + enrollmentGuid, true))
                                if (regKey != null)
                                {
                                    var previousSid = registryManager.GetValue(regKey, "SID");
                                    if (previousSid != null)
                                    {
                                        registryManager.SetValue(regKey, "SID", userSid);
                                        logger.LogInformation("Changed SID for DM client from {sid} to {userSid}", previousSid.ToString(), userSid);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        logger.LogError("DM Enrollment key path not found.");
                        throw new InvalidOperationException("DM Enrollment key path not found.");
                    }
                }
                else
                {
                    logger.LogError("DM Enrollment GUID not found. Device Reassignment skipped.");
                    throw new InvalidOperationException("DM Enrollment GUID not found. Device Reassignment skipped.");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to replace User SID.userSid: {userSid}", userSid);
                throw;
            }
        }

        /// <summary>
        /// Returns true, meaning the staging user is still assigned, when the fetch fails, when
        /// UserId is missing, or when the staging mode is anything but Unknown or PreProvisioning.
        /// A missing DeviceStagingType makes ToString on a null token throw, which the catch also
        /// turns into true.
        /// </summary>
        public async Task<bool> IsStagingUserOnTheServerAsync()
        {
            try
            {
                var jtokenResponse = await GetEnrollmentUserDetailsAsync().ConfigureAwait(false);
                if (jtokenResponse?.SelectToken("UserId") == null)
                {
                    logger.LogError("User detail fetch resulted in error. Response log: {response}", jtokenResponse);
                    return true;
                }

                int stagingMode = int.Parse(jtokenResponse.SelectToken("DeviceStagingType").ToString());
                // The mode is written first and then read back from UnifiedHelper, so the switch
                // acts on the stored value rather than on the raw integer from the server.
                await UnifiedHelper.SetStagingModeAsync((EnrollmentStagingMode)stagingMode).ConfigureAwait(false);
                var enrollmentStagingMode = await UnifiedHelper.GetStagingModeAsync().ConfigureAwait(false);
                switch (enrollmentStagingMode)
                {
                    case EnrollmentStagingMode.Unknown:
                    case EnrollmentStagingMode.PreProvisioning:
                        await UnifiedHelper.SetStagingEnabledAsync(false).ConfigureAwait(false);
                        // For these two modes the device is treated as reassigned. Staging is
                        // switched off and the enrollment user is marked as identified before any
                        // UPN change is tried.
                        await UnifiedHelper.SetIsEnrollmentUserIdentifiedAsync(true).ConfigureAwait(false);
                        var isEnrollmentThroughAgent = await UnifiedHelper.IsEnrollmentThroughAgentAsync().ConfigureAwait(false);
                        if (isEnrollmentThroughAgent)
                        {
                            // The flag is narrowed, so the UPN is replaced only when enrollment
                            // went through the agent and the agent behaviour is StagingClient.
                            isEnrollmentThroughAgent = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == AgentBehaviourType.StagingClient;
                        }

                        if (isEnrollmentThroughAgent)
                        {
                            string enrolledUserEmail = jtokenResponse.SelectToken("UserEmailAddress").ToString();
                            await this.enrollmentHandler.ReplaceDmUpnAsync(enrolledUserEmail).ConfigureAwait(false);
                        }

                        return false;

                    default:
                        await UnifiedHelper.SetStagingEnabledAsync(true).ConfigureAwait(false);
                        return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to fetch Enrollment User Details");
            }

            return true;
        }

        /// <summary>
        /// Restores the stored staging user SID on the DM enrollment key. If that SID is blank,
        /// ReplaceSidForDmClient only logs, while its registry errors propagate to the caller.
        /// </summary>
        public async Task RollbackSidToStagingUserSidAsync()
        {
            var stagingUserSid = await UnifiedHelper.GetStagingUserSidAsync().ConfigureAwait(false);
            this.ReplaceSidForDmClient(stagingUserSid);
        }

        /// <summary>
        /// Queues a DeviceReassignment action with an empty payload and UserId "-1". Failures are
        /// only logged, so the caller cannot tell whether the queue was updated.
        /// </summary>
        public async Task AddDeviceReassignmentToActionQueueAsync()
        {
            try
            {
                await deviceActionQueueBusiness.UpdateAttemptCountOrAddDeviceCommandQueueAsync(new DeviceActionQueueModel
                {
                    ActionType = nameof(QueueActionType.DeviceReassignment),
                    Payload = string.Empty,
                    UserId = "-1",
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }
        }

        /// <summary>
        /// Updates user information for given sid.
        /// </summary>
        [Obsolete("Use AW.Win32.Utilities.UserInfo.IFetchUserInfo.UpdateUserMappingAsync instead", false)]
        public async Task<string> UpdateUserMappingAsync(string currentUserSid)
        {
            logger.LogDebug("Update user mappings. sid: {currentUserSid}", currentUserSid);
            string awUserId = string.Empty;

            try
            {
                var enrollmentUserDetails = await GetEnrollmentUserDetailsAsync().ConfigureAwait(false);
                if (enrollmentUserDetails?.SelectToken("UserId") != null)
                {
                    awUserId = enrollmentUserDetails.SelectToken("UserId").ToString();
                }
                else
                {
                    logger.LogError("User detail fetch for {sid} resulted in error. Response log: {userDetails}", currentUserSid, enrollmentUserDetails);
                    return awUserId;
                }

                bool isUserMappingSaved = await userMapProvider.SaveUserMappingAsync(new UserMapModel
                {
                    UserId = awUserId,
                    UserSid = currentUserSid,
                    Status = UserState.Active,
                    UserUuid = enrollmentUserDetails.SelectToken("UserUuid")?.ToString(),
                })
                     .ConfigureAwait(false);
                logger.LogInformation("Save user mapping in UpdateUserMapping is {userMappingStatus}", isUserMappingSaved);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            return awUserId;
        }

        public async Task CompletePendingUserInfoRequestAsync()
        {
            // A missing or unparsable setting counts as false. When the flag is true,
            // UpdateEnrolledUserDetailsAsync either clears it on success or sets it again through
            // ResetUserMappingAsync on failure, so a failed attempt is retried on the next call.
            bool? isUserInfoRequestPending = await agentSettingBusiness.TryGetBoolSettingAsync("isUserInfoRequestPending").ConfigureAwait(false);
            if (isUserInfoRequestPending.GetValueOrDefault())
            {
                await UpdateEnrolledUserDetailsAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Retrieves the enrolled user information from the server and updates it in agent.
        /// </summary>
        /// <returns>Email address of the user. Returns empty string in failure scenario.</returns>
        [Obsolete("Use AW.Win32.Utilities.UserInfo.IFetchUserInfo.UpdateUserMappingAsync instead", false)]
        public async Task<string> UpdateEnrolledUserDetailsAsync(bool forceUpnReplace = false)
        {
            logger.LogDebug("Update enrolled user details. forceUpnReplace: {forceUpnReplace}", forceUpnReplace);
            string enrolledUserEmail = string.Empty;
            // Read before the try block so the catch can pass it to ResetUserMappingAsync. An
            // exception from this call is not caught here and reaches the caller.
            var currentUserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            try
            {
                var enrollmentUserDetails = await GetEnrollmentUserDetailsAsync().ConfigureAwait(false);
                // forceUpnReplace only skips the through-agent check; StagingClient behaviour is
                // still required. The returned email is non-empty only when this branch ran, so an
                // otherwise successful call can return an empty string.
                if (forceUpnReplace || await UnifiedHelper.IsEnrollmentThroughAgentAsync().ConfigureAwait(false))
                {
                    var agentBehaviour = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                    if (agentBehaviour == AgentBehaviourType.StagingClient)
                    {
                        // A response without UserEmailAddress makes ToString on a null token
                        // throw. That sends the method to the catch, which resets the mapping,
                        // even though the user details themselves were fetched.
                        enrolledUserEmail = enrollmentUserDetails.SelectToken("UserEmailAddress").ToString();

                        if (this.enrollmentHandler != null)
                        {
                            await this.enrollmentHandler.ReplaceDmUpnAsync(enrolledUserEmail).ConfigureAwait(false);
                        }
                    }
                }

                var userUuid = enrollmentUserDetails?.SelectToken("UserUuid")?.ToString();
                // A missing UserUuid is turned into an exception on purpose, so the catch path
                // marks the user info request as pending again.
                if (string.IsNullOrWhiteSpace(userUuid))
                {
                    throw new InvalidOperationException($"Error: User detail fetch resulted in error. Response log: {enrollmentUserDetails}");
                }

                var enrolledUser = await userMapProvider.GetActiveUserModelAsync().ConfigureAwait(false);
                string userSidDuringEnrollment;
                // Keeps the SID of an existing active user, so the mapping stays with the
                // enrollment user rather than whoever is logged on now. The current SID is used
                // only when no active user exists.
                if (enrolledUser != null)
                {
                    logger.LogDebug("User SID during enrollment : {EnrollmentSid}, current user SID : {CurrentSid}", enrolledUser.UserSid, currentUserSid);
                    userSidDuringEnrollment = enrolledUser.UserSid;
                }
                else
                {
                    logger.LogDebug("No active user found, setting current user as active, sid: {sid}, uuid: {uuid}", currentUserSid, userUuid);
                    userSidDuringEnrollment = currentUserSid;
                }

                // Unlike UpdateUserMappingAsync, this mapping carries no UserId, only the SID,
                // Active status and UserUuid.
                var enrollmentUser = new UserMapModel
                {
                    UserSid = userSidDuringEnrollment,
                    Status = UserState.Active,
                    UserUuid = userUuid,
                };
                if (!await userMapProvider.SaveUserMappingAsync(enrollmentUser).ConfigureAwait(false))
                {
                    logger.LogError("Failed to save user information");
                    throw new InvalidDataException("Failed to save user information");
                }

                // This repeats the staging-mode handling of IsStagingUserOnTheServerAsync, but it
                // does not mark the enrollment user as identified and does not return a result.
                int stagingMode = int.Parse(enrollmentUserDetails.SelectToken("DeviceStagingType").ToString());
                await UnifiedHelper.SetStagingModeAsync((EnrollmentStagingMode)stagingMode).ConfigureAwait(false);
                var enrollmentStagingMode = await UnifiedHelper.GetStagingModeAsync().ConfigureAwait(false);
                switch (enrollmentStagingMode)
                {
                    case EnrollmentStagingMode.Unknown:
                    case EnrollmentStagingMode.PreProvisioning:
                        await UnifiedHelper.SetStagingEnabledAsync(false).ConfigureAwait(false);
                        break;

                    default:
                        await UnifiedHelper.SetStagingEnabledAsync(true).ConfigureAwait(false);
                        break;
                }

                // The variable holds the behaviour type, not a bool. The staging SID is stored
                // only for Windows 10 behaviour with the mode ReturnToOobeAndReEnroll, and the
                // mode is read back from UnifiedHelper.
                var isWindows10Behavior = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                if (isWindows10Behavior.IsWindows10Behavior() && await UnifiedHelper.GetStagingModeAsync().ConfigureAwait(false) == EnrollmentStagingMode.ReturnToOobeAndReEnroll)
                {
                    // The pending flag is cleared after this step, so it becomes false only when
                    // every earlier step has succeeded.
                    await UnifiedHelper.SetStagingUserSidAsync(userSidDuringEnrollment).ConfigureAwait(false);
                }

                // Update that information has been fetched.
                await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "isUserInfoRequestPending",
                    Value = false.ToString(),
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any failure in the try block, including a UPN replacement error, ends here.
                // ResetUserMappingAsync catches its own errors, so this path returns normally with
                // an empty or partly set email.
                logger.LogError(ex, "Failed to fetch Enrollment User Details");
                await ResetUserMappingAsync(currentUserSid).ConfigureAwait(false);
            }

            return enrolledUserEmail;
        }

        public async Task<JObject> GetEnrollmentUserDetailsAsync()
        {
            // The URL is built from the server name, the platform type as an integer and the
            // device UDID. The UDID is also passed to HmacPostAsync along with an empty body, the
            // fetched HMAC key and the bundle id.
            var hostname = $"https://{helper.GetServerName()}";
            var userDeviceId = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var url = $"{hostname}/deviceservices/awmdmsdk/v2/platform/{(int)unifiedHandler.GetPlatformType()}/uid/{userDeviceId}/user";
            string response = await this.apiWrapper.HmacPostAsync(url, userDeviceId, string.Empty, await unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false), unifiedHandler.GetBundleId()).ConfigureAwait(false);

            // A null response, a response exactly equal to "Unauthorized", or any response
            // containing the case-sensitive word "Forbidden" throws HttpRequestException. Other
            // text goes to JObject.Parse, which throws if it is not a JSON object.
            if (response == null)
            {
                throw new HttpRequestException("Fetching User Info Failed. No response");
            }
            else if (response.Equals("Unauthorized"))
            {
                throw new HttpRequestException("Fetching User Info Failed. Unauthorized Error.");
            }
            else if (response.Contains("Forbidden"))
            {
                throw new HttpRequestException("Fetching User Info Failed. Forbidden Error.");
            }

            return JObject.Parse(response);
        }

        /// <summary>
        /// Marks reassignment as done. It deletes ReassignmentError and AttemptLeft and sets Status
        /// to Completed, creating the key if it is absent. With AttemptLeft gone,
        /// SilentAttemptsLeft returns int.MaxValue and the next UpdateRegistryForSilentAttempts
        /// starts again at 10. Errors are only logged.
        /// </summary>
        public void UpdateReassignmentKey()
        {
            try
            {
                var hive = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                var baseKey = registryManager.OpenBaseKey(RegistryHive.LocalMachine, hive);
                var regKey = registryManager.OpenSubKey(baseKey, "SOFTWARE\\LANVAREN\\Reassignment", true);
                if (regKey != null)
                {
                    if (registryManager.GetValue(regKey, "ReassignmentError") != null)
                    {
                        registryManager.DeleteValue(regKey, "ReassignmentError", true);
                    }

                    if (registryManager.GetValue(regKey, "AttemptLeft") != null)
                    {
                        registryManager.DeleteValue(regKey, "AttemptLeft", true);
                    }

                    registryManager.SetValue(regKey, "Status", "Completed");
                }
                else
                {
                    // When the key has to be created, SetValue is called on the returned key
                    // itself rather than through registryManager, and only Status is written.
                    var reassignmentKey = registryManager.CreateSubKey(baseKey, "SOFTWARE\\LANVAREN\\Reassignment");
                    reassignmentKey?.SetValue("Status", "Completed");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to update registry for reassignment completion");
            }
        }

        /// <summary>
        /// Checks run in a fixed order. No connectivity returns ReassignmentStopped. Unfetched
        /// shared-device settings that cannot be fetched return ReassignmentFailed. Otherwise the
        /// silent-attempt flag is updated, and the result is ReassignmentInProgress or
        /// ReassignmentCompleted depending on whether the enrollment user is identified.
        /// </summary>
        public async Task<EvaluateReassignmentStatus> EvaluateExecutionOfReassignmentAsync()
        {
            if (!this.networkHelper.IsInternetConnectivityAvailable())
            {
                return EvaluateReassignmentStatus.ReassignmentStopped;
            }

            // Because of short-circuit evaluation, FetchAndSaveSharedDeviceSettingsAsync runs only
            // when the settings were not fetched before.
            if (!await agentSettingsHandler.IsSharedDeviceSettingsFetchedAsync() && !await agentSettingsHandler.FetchAndSaveSharedDeviceSettingsAsync().ConfigureAwait(false))
            {
                return EvaluateReassignmentStatus.ReassignmentFailed;
            }

            var isDeviceObjectIdPresent = await this.IsObjectGuidPresentAsync().ConfigureAwait(false);
            if (isDeviceObjectIdPresent.GetValueOrDefault())
            {
                // With AttemptLeft at 3 this sets true. At 0 or below it sets false. When the
                // value is absent or unreadable, int.MaxValue makes it true.
                IsOnlySilentAttempt = SilentAttemptsLeft() > 0;
            }

            logger.LogInformation("IsSilentOnlyAttempt Value : {IsOnlySilentAttempt}", IsOnlySilentAttempt);
            if (!await IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false))
            {
                return EvaluateReassignmentStatus.ReassignmentInProgress;
            }

            logger.LogInformation("Reassignment Completed.");
            return EvaluateReassignmentStatus.ReassignmentCompleted;
        }

        /// <summary>
        /// The first failure creates the key, stores 10 and records the error code. Each later call
        /// decrements, so the stored counts run 10, 9 and so on, and the eleventh call stores 0,
        /// which turns IsOnlySilentAttempt off. If the key exists but has no AttemptLeft, the count
        /// restarts at 10.
        /// </summary>
        public void UpdateRegistryForSilentAttempts(SharedDeviceErrorCodes responseStatus)
        {
            var hive = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            var key = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, hive);
            var reassignmentRegKey = this.registryManager.OpenSubKey(key, "SOFTWARE\\LANVAREN\\Reassignment", true);
            if (reassignmentRegKey == null)
            {
                reassignmentRegKey = this.registryManager.CreateSubKey(key, "SOFTWARE\\LANVAREN\\Reassignment");
                this.registryManager.SetValue(reassignmentRegKey, "AttemptLeft", 10);
                this.registryManager.SetValue(reassignmentRegKey, "ReassignmentError", responseStatus);
            }
            else
            {
                var attemptLeftValue = this.registryManager.GetValue(reassignmentRegKey, "AttemptLeft");
                // Nothing stops the count at zero, so it keeps going negative on further calls. A
                // non-numeric value makes int.Parse throw, and since this method has no try block
                // the exception reaches the caller.
                int newValue = attemptLeftValue != null ? int.Parse(attemptLeftValue.ToString()) - 1 : 10;
                this.registryManager.SetValue(reassignmentRegKey, "AttemptLeft", newValue);
                this.registryManager.SetValue(reassignmentRegKey, "ReassignmentError", responseStatus);
                logger.LogDebug("{count}: attemptleft", newValue);
            }
        }

        /// <summary>
        /// Return the no. of silent attempts left.
        /// We use registry to store this value. If this cannot be fetched or value is not present
        /// we return int.MaxValue because we want to use device unlock reassignment in that scenario.
        /// </summary>
        private int SilentAttemptsLeft()
        {
            try
            {
                var hive = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (var key = this.registryManager.OpenBaseKey(RegistryHive.LocalMachine, hive))
                using (var reassignmentRegKey = this.registryManager.OpenSubKey(key, "SOFTWARE\\LANVAREN\\Reassignment", true))
                if (reassignmentRegKey != null)
                {
                    object attemptLeftObject = this.registryManager.GetValue(reassignmentRegKey, "AttemptLeft");
                    // A blank or non-integer value falls through to int.MaxValue, just as a
                    // missing key or an exception does.
                    if (attemptLeftObject != null && !string.IsNullOrWhiteSpace(attemptLeftObject.ToString()))
                    {
                        if (int.TryParse(attemptLeftObject.ToString(), out int attemptLeft))
                        {
                            return attemptLeft;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get remaining silent attempt count");
            }

            return int.MaxValue;
        }

        /// <summary>
        /// Sets the pending flag first, so a retry through CompletePendingUserInfoRequestAsync is
        /// requested even if the rest fails. With no active user, the current SID is saved as
        /// Inactive with the UserUuid "UnknownUserId". An existing active mapping is left
        /// unchanged. All errors are only logged.
        /// </summary>
        private async Task ResetUserMappingAsync(string currentUserSid)
        {
            try
            {
                logger.LogDebug("Reset user mappings. sid: {currentUserSid}", currentUserSid);
                await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel()
                {
                    Key = "isUserInfoRequestPending",
                    Value = true.ToString(),
                }).ConfigureAwait(false);

                var currentActiveUser = await userMapProvider.GetActiveUserModelAsync().ConfigureAwait(false);
                if (currentActiveUser == null)
                {
                    logger.LogInformation("{currentUserSid} is the enrollment user for the device.", currentUserSid);
                    await userMapProvider.SaveUserMappingAsync(new UserMapModel
                    {
                        UserUuid = "UnknownUserId",
                        UserSid = currentUserSid,
                        Status = UserState.Inactive,
                    }).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug("Failed to fetch user Details from the server, {UserSid} is the enrollment user for the device.", currentActiveUser.UserSid);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to reset User mapping.");
            }
        }
    }
    #endregion Shared device code
}
