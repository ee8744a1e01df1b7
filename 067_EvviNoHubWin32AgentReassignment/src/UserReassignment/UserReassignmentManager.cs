/*
 * Reassigns a shared Windows device from its staging user to the user currently signed in, through
 * either a silent or a manual checkout against the server. ReassignDeviceToCurrentUserAsync is the
 * single entry point: it runs each attempt under a process-wide lock, checks preconditions, reads
 * the user SID, decides between silent and manual checkout, and hands the server response to
 * CheckOutAsync. A successful response leads to optional EULA acceptance, SID and HMAC token
 * replacement, settings refresh and the post-reassignment steps. Any exception is logged and rolls
 * back the DM client SID if it was already replaced. Cleanup and the failure toast always run in
 * the finally block.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.Notification;
    using VELVEREN.Win32.Agent.Entity.Reassignment;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Unified.API;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.DmScheduler;
    using VELVEREN.Win32.Utilities.FeatureHelper;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.Win32Agent.Business.Utilities;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Error.CustomException;
    using EvviNo.WUA.DeviceSensor.Business;

    /// <inheritdoc/>
    public class UserReassignmentManager : IUserReassignmentManager
    {
        private const string EULA_ACCEPTANCE_ENDPOINT = "/deviceservices/awmdmsdk/v3/shareddevice/checkout/accepteula";
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IApiWrapper apiWrapper;
        private readonly IAutoLaunchHubHandler autoLaunchHubHandler;
        /// <summary>
        /// Folder of the running assembly, resolved once in the constructor; the EULA text file is
        /// written here and deleted here after every attempt.
        /// </summary>
        private readonly string executingAssemblyDirecGetDirectoryPath;
        private readonly IFeatureHelper featureHelper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHandleReassignmentEula handleReassignmentEula;
        private readonly IHelper helper;
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<UserReassignmentManager> logger;
        private readonly IManualCheckoutHandler manualCheckoutHandler;
        private readonly IAgentSettingsHandler protectionAgentSettingsHandler;
        private readonly IReassignmentHelper reassignmentHelper;
        private readonly ISilentCheckoutHandler silentCheckoutHandler;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IDmScheduler dmScheduler;
        private readonly IDeviceSensorWipeService deviceSensorWipeService;
        /// <summary>
        /// Static, so it serializes reassignment across every instance in the process, not just
        /// this one. With a count of 1, a second caller waits in WaitAsync until the first
        /// attempt's finally block releases it.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Cache for the "AllowCheckoutToLoggedInUser" setting. Null means "not read yet or not
        /// set", so it is re-read on every call until the setting yields a value.
        /// </summary>
        private bool? checkoutDeviceToLoggedInUser;
        /// <summary>
        /// True only between ReplaceSIDWithLoggedInUserSID and the end of a successful
        /// EvaluateResponseStatusAsync. The catch blocks pass it to RollbackToStagingUserAsync, so
        /// the SID is restored only when a failure happens inside that window.
        /// </summary>
        private bool sidReplaced = false;
        /// <summary>
        /// SID of the signed-in user, filled by IsUserSidPresentAsync on each attempt. Later steps
        /// use it for the staging-user comparison, silent checkout, SID replacement and user
        /// mapping.
        /// </summary>
        private string userSid = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserReassignmentManager"/> class.
        /// </summary>
        /// <param name="apiWrapper">API Wrapper</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        /// <param name="reassignmentHelper">Reassignment Helper</param>
        /// <param name="helper">Helper</param>
        /// <param name="ipcHelper">IPC Helper</param>
        /// <param name="manualCheckoutHandler">Checkout Handler</param>
        /// <param name="silentCheckoutHandler">Silent Checkout Handler</param>
        /// <param name="featureHelper">Feature Helper</param>
        /// <param name="handleReassignmentEula">Reassignment EULA Handler</param>
        /// <param name="protectionAgentSettingsHandler">Protection Agent Settings Handler</param>
        /// <param name="autoLaunchHubHandler">Auto Launch Hub Handler</param>
        /// <param name="agentSettingBusiness">IAgentSettingBusiness</param>
        /// <param name="unifiedHandler">IUnifiedHandler</param>
        /// <param name="logger">ILogging</param>
        /// <param name="dmScheduler">IDmScheduler</param>
        /// <param name="deviceSensorWipeService">IDeviceSensorWipeService</param>
        public UserReassignmentManager(
            IApiWrapper apiWrapper,
            IFileSystemWrapper fileSystemWrapper,
            IReassignmentHelper reassignmentHelper,
            IHelper helper,
            IIpcHelper ipcHelper,
            IManualCheckoutHandler manualCheckoutHandler,
            ISilentCheckoutHandler silentCheckoutHandler,
            IFeatureHelper featureHelper,
            IHandleReassignmentEula handleReassignmentEula,
            IAgentSettingsHandler protectionAgentSettingsHandler,
            IAutoLaunchHubHandler autoLaunchHubHandler,
            IAgentSettingBusiness agentSettingBusiness,
            IUnifiedHandler unifiedHandler,
            ILogger<UserReassignmentManager> logger,
            IDmScheduler dmScheduler,
            IDeviceSensorWipeService deviceSensorWipeService)
        {
            this.apiWrapper = apiWrapper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.reassignmentHelper = reassignmentHelper;
            this.helper = helper;
            this.ipcHelper = ipcHelper;
            // Computed once here. A different process or assembly location changes where
            // eula_content.txt is written.
            this.executingAssemblyDirecGetDirectoryPath = this.fileSystemWrapper.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            this.manualCheckoutHandler = manualCheckoutHandler;
            this.silentCheckoutHandler = silentCheckoutHandler;
            this.handleReassignmentEula = handleReassignmentEula;
            this.protectionAgentSettingsHandler = protectionAgentSettingsHandler;
            this.featureHelper = featureHelper;
            this.autoLaunchHubHandler = autoLaunchHubHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
            this.dmScheduler = dmScheduler;
            this.deviceSensorWipeService = deviceSensorWipeService;
        }

        /// <inheritdoc/>
        public async Task<bool?> GetCheckoutDeviceToLoggedInUserAsync()
        {
            // The setting is read only while the cache is null. If the setting is missing or its
            // value is null, the null-conditional chain leaves the cache null, and the next call
            // queries again.
            if (this.checkoutDeviceToLoggedInUser == null)
            {
                var setting = await this.agentSettingBusiness.GetSettingsAsync("AllowCheckoutToLoggedInUser").ConfigureAwait(false);
                this.checkoutDeviceToLoggedInUser = setting?.Value?.IsSet();
            }

            return this.checkoutDeviceToLoggedInUser;
        }

        /// <inheritdoc/>
        public async Task<bool> ReassignDeviceToCurrentUserAsync()
        {
            // Starts true so that failures and early exits produce the failure toast in
            // OnFinallyCheckoutAsync. It is cleared only for the staging-user case and for
            // consoles that fail the version check.
            var isToastNotificationRequired = true;

            try
            {
                // Serialize reassignment.
                await LockObject.WaitAsync().ConfigureAwait(false);
                // Reset on each attempt. A value left over from an earlier run would otherwise
                // cause a rollback that this run does not need.
                this.sidReplaced = false;

                // The helper returns "False" to stop the attempt and an empty string to go on.
                // bool.TryParse fails on the empty string, so execution continues. "False" parses,
                // so the method returns false, and the finally block still runs with the toast
                // flag still true.
                if (bool.TryParse(await this.CheckIfReassignmentCanContinueAsync().ConfigureAwait(false), out var result))
                {
                    return result;
                }

                // The user-side IPC process has to be running before the checkout, because the
                // EULA prompt, notifications and the reassignment message are sent through
                // ipcHelper. The finally block still runs after this early return.
                if (!await this.ipcHelper.CheckAndStartIpcAsync().ConfigureAwait(false))
                {
                    this.logger.LogWarning("IPC User Process could not start.");
                    return false;
                }

                // Throws DeviceReassignmentException when no SID can be read. That exception is
                // caught below while sidReplaced is still false, so no rollback takes place.
                await this.IsUserSidPresentAsync().ConfigureAwait(false);

                // Skipping here clears the toast flag, so a staging user who may not check out
                // sees no login-failure prompt.
                if (await this.CheckIfLoggedInUserIsStagingUserAsync().ConfigureAwait(false))
                {
                    isToastNotificationRequired = false;
                    return false;
                }

                if (!await this.helper.IsEnrolledConsoleServerCompatibleAsync("9.2.3.0").ConfigureAwait(false))
                {
                    isToastNotificationRequired = false;
                    this.reassignmentHelper.IsOnlySilentAttempt = true;
                }

                // Read before checkout because EvaluateResponseStatusAsync needs it to decide on
                // SID replacement and DM check-in rescheduling.
                var agentBehavior = await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);

                this.logger.LogInformation("Is from Toast : {IsAttemptFromToastNotification} , Is Silent only : {IsOnlySilentAttempt}", this.reassignmentHelper.IsAttemptFromToastNotification, this.reassignmentHelper.IsOnlySilentAttempt);
                // Returns (true, "") for toast-initiated attempts or when no AD identifier is
                // found. It may also set IsOnlySilentAttempt, or throw when a silent-only attempt
                // cannot proceed.
                var (silentCheckOutIsNotPossible, uniqueUserAttribute) = await this.TryEvaluateSilentAttemptAsync().ConfigureAwait(false);
                return await this.CheckOutAsync(silentCheckOutIsNotPossible, uniqueUserAttribute, agentBehavior).ConfigureAwait(false);
            }
            catch (WebException webException)
            {
                this.logger.LogError(webException, "Device Reassignment Failed. Network Failure. User Reassignment Postponed.");
                await this.RollbackToStagingUserAsync(this.sidReplaced).ConfigureAwait(false);
            }
            catch (UserCanceledException cancelException)
            {
                this.logger.LogError(cancelException, "Device Reassignment Failed. Rolling back to staging user.");
                await this.RollbackToStagingUserAsync(this.sidReplaced).ConfigureAwait(false);
            }
            catch (RequestNotHandledException requestNotHandledException)
            {
                this.logger.LogError(requestNotHandledException, "Device Reassignment Failed. Rolling back to staging user.");
                await this.RollbackToStagingUserAsync(this.sidReplaced).ConfigureAwait(false);
            }
            catch (DeviceReassignmentException reassignmentException)
            {
                this.logger.LogError(reassignmentException, "Device Reassignment Exception - Device Reassignment Failed.");
                await this.RollbackToStagingUserAsync(this.sidReplaced).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Generic Device Reassignment Exception - Device Reassignment Failed.");
                await this.RollbackToStagingUserAsync(this.sidReplaced).ConfigureAwait(false);
            }
            finally
            {
                // The inner try/finally releases the lock even if the cleanup itself throws.
                // Without it, every later attempt would wait forever in WaitAsync.
                try
                {
                    await this.OnFinallyCheckoutAsync(isToastNotificationRequired).ConfigureAwait(false);
                }
                finally
                {
                    // Runs after every exit path, including the early returns, so WaitAsync and
                    // Release stay paired once per attempt.
                    LockObject.Release();
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether user reassignment can proceed or not and handle sensor cleanup if needed.
        /// </summary>
        /// <returns>If true, can proceed, else cannot proceed.</returns>
        private async Task<string> CheckIfReassignmentCanContinueAsync()
        {
            // Maps the helper's status to a string instead of a bool, so that "no decision"
            // (empty) can be told apart from "stop" ("False"). Any status not listed here counts
            // as "continue".
            var executionStatus = await this.reassignmentHelper.EvaluateExecutionOfReassignmentAsync().ConfigureAwait(false);
            switch (executionStatus)
            {
                case EvaluateReassignmentStatus.CanExecute:
                    return string.Empty;
                case EvaluateReassignmentStatus.NoSharedDeviceSettingsFound:
                    this.logger.LogError("Shared Device Settings are not found");
                    return bool.FalseString;
                case EvaluateReassignmentStatus.APINotAvailable:
                    this.logger.LogError("Reassignment Skipped due to : Network failure");
                    return bool.FalseString;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Checks if logged in user is already a staging user in case of NWD.
        /// </summary>
        /// <returns>If true, can continue else cannot continue.</returns>
        private async Task<bool> CheckIfLoggedInUserIsStagingUserAsync()
        {
            // A null staging SID never matches, so the method returns false and reassignment
            // continues.
            var stagingUserSid = await this.reassignmentHelper.GetStagingUserSidAsync().ConfigureAwait(false);
            var checkoutDeviceToLoggedInUser = await this.GetCheckoutDeviceToLoggedInUserAsync().ConfigureAwait(false);

            // Compared case-insensitively, because SID strings may differ only in letter case. A
            // match stops reassignment unless checkout to the logged-in user is explicitly enabled
            // (true). A null or false setting both stop it.
            if (stagingUserSid != null && stagingUserSid.Equals(this.userSid, StringComparison.OrdinalIgnoreCase))
            {
                if (checkoutDeviceToLoggedInUser == null || !checkoutDeviceToLoggedInUser.Value)
                {
                    this.logger.LogError("Logged in User is the staging user. Device Reassignment skipped.");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checkout Process Main Driver.
        /// Sets the Return Status, Remarks and Checkout-Timestamp.
        /// </summary>
        /// <param name="silentCheckOutIsNotPossible">checkout possibility</param>
        /// <param name="uniqueUserAttribute">unique user attribute</param>
        /// <param name="agentBehavior">agent behaviour type</param>
        /// <returns>checkout status</returns>
        private async Task<bool> CheckOutAsync(bool silentCheckOutIsNotPossible, string uniqueUserAttribute, AgentBehaviourType agentBehavior)
        {
            // These three values are read once and reused by every manual checkout retry below, so
            // a retry sends the same UDID, group-code flag and first-attempt timestamp.
            var deviceUdid = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var promptEnrollmentUserForGroupCodeForSharedDevice = await this.agentSettingBusiness.TryGetBoolSettingAsync("promptGroupCodeForSharedDevice").ConfigureAwait(false);
            var initialReassignmentTimestamp = await this.reassignmentHelper.TryGetInitialReassignmentAttemptDateTimeStampAsync().ConfigureAwait(false);
            // Manual checkout is used when silent is not possible; otherwise the silent handler
            // sends the AD attribute and the user SID.
            var responseString = silentCheckOutIsNotPossible ?
                await this.manualCheckoutHandler.PerformCheckoutAsync(promptEnrollmentUserForGroupCodeForSharedDevice.GetValueOrDefault(), initialReassignmentTimestamp, deviceUdid).ConfigureAwait(false) :
                await this.silentCheckoutHandler.PerformCheckoutAsync(uniqueUserAttribute, this.userSid).ConfigureAwait(false);
            var responseEntity = this.reassignmentHelper.ParseResponse(responseString);

            // Outcome by status. Success goes straight to evaluation. DeviceAlreadyCheckedOut
            // throws. AccountNotFound or AccountNotAuthorizedToCheckout always retries manually.
            // Any other status retries manually only when the attempt came from a toast or is not
            // silent-only. Example: a silent response of AccountNotFound followed by a manual
            // response of Success reaches EvaluateResponseStatusAsync with the manual response
            // string.
            switch (responseEntity.Status)
            {
                case SharedDeviceErrorCodes.DeviceAlreadyCheckedOut:
                    throw new DeviceReassignmentException("Device Already checked out. Message from the server" + responseEntity.Message);
                case SharedDeviceErrorCodes.AccountNotFound:
                case SharedDeviceErrorCodes.AccountNotAuthorizedToCheckout:
                    // The silent identity was not accepted, so the user is asked to check out
                    // manually. Any status from this retry other than Success ends the attempt
                    // with an exception, which triggers the rollback path.
                    responseString = await this.manualCheckoutHandler.PerformCheckoutAsync(promptEnrollmentUserForGroupCodeForSharedDevice.GetValueOrDefault(), initialReassignmentTimestamp, deviceUdid).ConfigureAwait(false);
                    responseEntity = this.reassignmentHelper.ParseResponse(responseString);
                    switch (responseEntity.Status)
                    {
                        case SharedDeviceErrorCodes.Success:
                            return await this.EvaluateResponseStatusAsync(responseEntity, deviceUdid, responseString, agentBehavior).ConfigureAwait(false);
                        default:
                            throw new DeviceReassignmentException("Manual checkout failed with reason: " + responseEntity.Status);
                    }

                default:
                    // A manual retry is allowed when the user started this from the toast, or when
                    // silent-only mode is off. When the first call was already manual, this sends
                    // a second manual request.
                    if (this.reassignmentHelper.IsAttemptFromToastNotification || !this.reassignmentHelper.IsOnlySilentAttempt)
                    {
                        responseString = await this.manualCheckoutHandler.PerformCheckoutAsync(promptEnrollmentUserForGroupCodeForSharedDevice.GetValueOrDefault(), initialReassignmentTimestamp, deviceUdid).ConfigureAwait(false);
                        responseEntity = this.reassignmentHelper.ParseResponse(responseString);
                        switch (responseEntity.Status)
                        {
                            case SharedDeviceErrorCodes.Success:
                                return await this.EvaluateResponseStatusAsync(responseEntity, deviceUdid, responseString, agentBehavior).ConfigureAwait(false);
                            default:
                                throw new DeviceReassignmentException("Checkout failed with reason: " + responseEntity.Status);
                        }
                    }
                    else
                    {
                        // In silent-only mode the failure status is saved to the registry instead
                        // of prompting the user, and the attempt then fails.
                        this.reassignmentHelper.UpdateRegistryForSilentAttempts(responseEntity.Status);
                        this.logger.LogDebug("Updated Registry: {responseStatus}", responseEntity.Status);
                        throw new DeviceReassignmentException("checkout failed with reason: " + responseEntity.Status);
                    }

                // Placed after default but matched normally, since a C# switch chooses by value,
                // not by position.
                case SharedDeviceErrorCodes.Success:
                    return await this.EvaluateResponseStatusAsync(responseEntity, deviceUdid, responseString, agentBehavior).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Evaluate Response Status
        /// </summary>
        /// <param name="responseEntity">Response Entity</param>
        /// <param name="deviceUdid">Device Udid</param>
        /// <param name="checkoutResponse">Checkout Response</param>
        /// <param name="agentBehavior">agent behavior</param>
        /// <returns>true or false</returns>
        private async Task<bool> EvaluateResponseStatusAsync(ReassignmentResponseEntity responseEntity, string deviceUdid, string checkoutResponse, AgentBehaviourType agentBehavior)
        {
            // Callers pass only Success responses, but the default branch still rejects any other
            // status with the server message.
            switch (responseEntity.Status)
            {
                case SharedDeviceErrorCodes.Success:

                    // Check if user has to accept eula
                    if (responseEntity.EulaContentId != 0)
                    {
                        // The EULA acceptance response replaces checkoutResponse, so the HMAC
                        // token stored below comes from that later response rather than the
                        // original checkout.
                        checkoutResponse = await this.CheckEULAAndPromptIfAnyAsync(responseEntity, deviceUdid).ConfigureAwait(false);
                    }

                    // Replace the SID based on the behavior
                    this.ReplaceSIDWithLoggedInUserSID(agentBehavior);

                    // Runs after the SID replacement, so from this point a failure in any step up
                    // to the flag reset rolls the SID back.
                    await this.reassignmentHelper.ReplaceHmacTokenAsync(checkoutResponse).ConfigureAwait(false);

                    await this.reassignmentHelper.UpdateEnrolledUserDetailsAsync(true).ConfigureAwait(false);
                    // Maps the enrolled user to the SID read at the start of this attempt, not to
                    // a value read again now.
                    await this.reassignmentHelper.UpdateUserMappingAsync(this.userSid).ConfigureAwait(false);

                    // Reschedule DM client after identifying enrolled user as in NWD mode dm client enrollment will happen as system user.
                    if (agentBehavior == AgentBehaviourType.NotSignedOut)
                    {
                        // Only for the NotSignedOut behaviour, the same behaviour for which the
                        // SID was replaced.
                        await this.dmScheduler.ScheduleDmCheckInAsync().ConfigureAwait(false);
                    }

                    await this.protectionAgentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync().ConfigureAwait(false);

                    this.logger.LogInformation("Device checkout successful. Device reassigned to the user.");
                    // Tells the user-side process that reassignment finished. This is sent before
                    // the enrollment-user flag is set.
                    await this.ipcHelper.DelegateToIpcAsync(new IpcEntity
                    {
                        IpcTypes = IpcTypes.UserReassignment,
                    }).ConfigureAwait(false);

                    // Identify the enrollment user, so that if during this windows boot settings refresh is called maintain the user id
                    await this.reassignmentHelper.SetIsEnrollmentUserIdentifiedAsync(true).ConfigureAwait(false);
                    // Every step that can require a rollback is complete, so later failures must
                    // not restore the staging SID.
                    this.sidReplaced = false;
                    this.logger.LogInformation("Reassignment process completed, setting flag to not rollback SID");
                    this.reassignmentHelper.UpdateReassignmentKey();
                    // Exceptions inside it are caught there, so this method returns true even if
                    // the post steps fail.
                    await this.PostReassignmentCompleteAsync().ConfigureAwait(false);
                    return true;
                default:
                    // Includes both the status code and the server message, so the log and
                    // exception show why the server rejected the checkout.
                    var errorMsg = $"Device Reassignment Failed, because of the following error code : {responseEntity.Status} \n Response from the server : {responseEntity.Message}";
                    this.logger.LogError("Error: {msg}", errorMsg);
                    throw new DeviceReassignmentException(errorMsg);
            }
        }

        /// <summary>
        /// Gets the SID of the current user, throws if it cannot be obtained.
        /// </summary>
        /// <returns>void</returns>
        private async Task IsUserSidPresentAsync()
        {
            // The SID is stored before the check, so an empty value is still kept in the field
            // when the method throws.
            var sid = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            this.userSid = sid;

            if (string.IsNullOrWhiteSpace(this.userSid))
            {
                throw new DeviceReassignmentException("Could not obtain the SID of the current user. Device Reassignment skipped.");
            }

            return;
        }

        /// <summary>
        /// Try Evaluate Silent Attempt
        /// </summary>
        /// <returns>true or false</returns>
        private async Task<(bool, string)> TryEvaluateSilentAttemptAsync()
        {
            // Defaults mean "use manual checkout with no attribute". They stay that way for
            // toast-initiated attempts, which skip AD lookup entirely.
            string uniqueUserAttribute = string.Empty;
            var silentCheckOutIsNotPossible = true;

            if (!this.reassignmentHelper.IsAttemptFromToastNotification)
            {
                uniqueUserAttribute = await this.GetADUniqueIdentifierAsync().ConfigureAwait(false);

                // Empty, whitespace-only, or the sentinel string "AdNotAvailableExcpetion" all
                // mean no usable AD identity. Silent checkout then stays impossible.
                if (!string.IsNullOrWhiteSpace(uniqueUserAttribute) && !uniqueUserAttribute.Equals("AdNotAvailableExcpetion"))
                {
                    silentCheckOutIsNotPossible = false;

                    var isObjectGuidPresent = await this.reassignmentHelper.IsObjectGuidPresentAsync().ConfigureAwait(false);
                    // A null result means the flag was never recorded. The first attempt with a
                    // usable attribute records it and switches to silent-only mode. Later attempts
                    // see a non-null value and keep whatever mode was already set.
                    if (isObjectGuidPresent == null)
                    {
                        // Not followed by ConfigureAwait(false), unlike the surrounding awaits, so
                        // it resumes on the captured context if one exists.
                        await this.reassignmentHelper.SetObjectGuidIsPresentAsync(true);
                        this.reassignmentHelper.IsOnlySilentAttempt = true;
                    }

                    this.logger.LogDebug("Unique User attribute found");
                }

                // Silent-only mode with no usable identity cannot fall back to manual checkout, so
                // it fails. That leads through the catch into the finally block.
                if (this.reassignmentHelper.IsOnlySilentAttempt && silentCheckOutIsNotPossible)
                {
                    throw new DeviceReassignmentException("Cannot attempt silent only enrollment, AD not available. Failing attempt");
                }
            }

            return (silentCheckOutIsNotPossible, uniqueUserAttribute);
        }

        /// <summary>
        /// On Finally Checkout Async
        /// </summary>
        private async Task OnFinallyCheckoutAsync(bool isToastNotificationRequired)
        {
            // Deleted on every attempt, so the EULA text written by CheckEULAAndPromptIfAnyAsync
            // does not stay on disk.
            this.fileSystemWrapper.DeleteFile(this.executingAssemblyDirecGetDirectoryPath, "eula_content.txt");
            // After a successful run SetIsEnrollmentUserIdentifiedAsync(true) has been called, so
            // this block is skipped. It runs only for failed or early-exited attempts that still
            // want a toast.
            if (isToastNotificationRequired && !await this.reassignmentHelper.IsEnrollmentUserIdentifiedAsync().ConfigureAwait(false))
            {
                var globalizationResource = new GlobalizationResource();
                var initialReassignmentAttemptTimeStamp = await this.reassignmentHelper.TryGetInitialReassignmentAttemptDateTimeStampAsync().ConfigureAwait(false);
                if (initialReassignmentAttemptTimeStamp == null)
                {
                    // Stored only on the first failed attempt, as a UTC timestamp in the invariant
                    // "yyyy-MM-ddTHH:mm:ssZ" format. Later attempts read the same value and pass
                    // it to manual checkout.
                    var setting = new AgentSettingModel { Key = "InitialReassignmentAttemptDateTimeStamp", Value = DateTime.UtcNow.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) };
                    await this.agentSettingBusiness.SaveAgentSettingAsync(setting);

                    // RequestObject true marks a first failed attempt for the statistics.
                    // PostReassignmentCompleteAsync sends false on success.
                    await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                    {
                                                    IpcTypes = IpcTypes.AddToReassignmentAttemptStatistics,
                                                    RequestObject = true,
                                                }).ConfigureAwait(false);
                }

                // Silent-only attempts never prompt, so the login-failure toast would offer an
                // action that this mode does not allow.
                if (!this.reassignmentHelper.IsOnlySilentAttempt)
                {
                    // Persistent toast, so the user can still click it later to start a
                    // toast-initiated, manual attempt.
                    await this.ActivateNotificationAsync(new Toast
                    {
                        Header = globalizationResource.GetString("LanvarenLoginFailed"),
                        Text = globalizationResource.GetString("ClickHereToLogin"),
                        IsPersistenceRequired = true,
                        ApplicationId = "com.lanvaren.windowsprotectionagent",
                    }).ConfigureAwait(false);
                }
            }

            // Runs whether the attempt succeeded or failed.
            await this.handleReassignmentEula.PublishValidationMessageToUiAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Check EULA and Prompt If Any
        /// </summary>
        /// <returns>check out response</returns>
        private async Task<string> CheckEULAAndPromptIfAnyAsync(ReassignmentResponseEntity responseEntity, string deviceUdid)
        {
            var bundleId = this.unifiedHandler.GetBundleId();
            var hMacKey = await this.unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false);
            this.logger.LogDebug("EULA acceptance required.");
            // The server sends the session token for the EULA call inside the checkout response.
            // It is passed to HmacPostAsync together with the device's own HMAC key and bundle id.
            var sessionTokenForEulaAcceptance = responseEntity.AWHMACKey;
            var responseEula = responseEntity.EulaContent;
            // The EULA text is written to disk before the prompt and removed in
            // OnFinallyCheckoutAsync.
            this.fileSystemWrapper.WriteAllText(this.executingAssemblyDirecGetDirectoryPath, "eula_content.txt", responseEula);

            // Declining throws. Because this runs before SID replacement, sidReplaced is still
            // false and the rollback is skipped.
            if (!await this.handleReassignmentEula.ShowReassignmentEulaAsync().ConfigureAwait(false))
            {
                throw new DeviceReassignmentException("User has declined EULA. Skipping Device Reassignment.");
            }

            this.logger.LogDebug("Device Reassignment - Eula accepted by the user.Continue with Device Reassignment.");
            // Sends an acceptance flag and the EULA content id taken from the checkout response.
            var body = JsonConvert.SerializeObject(
                    new
                    {
                        Accepteula = true,
                        eulacontentId = responseEntity.EulaContentId,
                    },
                    Formatting.Indented);

            var url = $"https://{this.helper.GetServerName()}{EULA_ACCEPTANCE_ENDPOINT}";
            var responseString = await this.apiWrapper.HmacPostAsync(url, deviceUdid, body, hMacKey, bundleId, sessionTokenForEulaAcceptance).ConfigureAwait(false);
            // The wrapper's literal "Unauthorized" result is checked before parsing, so it is
            // reported as a separate failure.
            if (responseString.Equals("Unauthorized"))
            {
                throw new DeviceReassignmentException("EULA STEP.- Device Reassignment Failed. Unauthorized Error.");
            }

            responseEntity = this.reassignmentHelper.ParseResponse(responseString);
            // Any status other than Success ends the attempt. The caller only gets a response
            // string that has passed this check.
            if (responseEntity.Status != SharedDeviceErrorCodes.Success)
            {
                throw new DeviceReassignmentException(string.Format("EULA STEP. Device Reassignment Failed because of the following error code : {0}", responseEntity.Status) + "response from the server : " + responseEntity.Message);
            }

            return responseString;
        }

        /// <summary>
        /// Replaces the DM client SID with the logged in user SID for supported behaviours.
        /// </summary>
        /// <param name="behaviour">Agent behaviour</param>
        private void ReplaceSIDWithLoggedInUserSID(AgentBehaviourType behaviour)
        {
            // Only the NotSignedOut behaviour replaces the DM client SID. Other behaviours leave
            // sidReplaced false, so their failures never trigger a rollback.
            if (behaviour == AgentBehaviourType.NotSignedOut)
            {
                this.reassignmentHelper.ReplaceSidForDmClient(this.userSid);
                this.sidReplaced = true;
            }
            else
            {
                this.logger.LogInformation("Skipping SID replaced as not supported for Behaviour : {agentBehavior}", behaviour);
            }
        }

        /// <summary>
        /// Get User Guid Or SID Name
        /// </summary>
        /// <returns>either guid or sid of the current user</returns>
        private async Task<string> GetADUniqueIdentifierAsync()
        {
            string uniqueUserAttributeValue = string.Empty;
            // An empty or whitespace setting falls back to the user GUID. Example: with no
            // "ADUserUniqueAttribute" configured, GetLoggedInUserGuidAsync supplies the value.
            var uniqueUserAttributeName = await this.agentSettingBusiness.GetSettingAsync("ADUserUniqueAttribute", string.Empty).ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(uniqueUserAttributeName))
            {
                uniqueUserAttributeName = "GetCurrentUserGuid";
            }

            // A name that matches no case leaves the value empty, and
            // TryEvaluateSilentAttemptAsync then treats silent checkout as impossible.
            switch (uniqueUserAttributeName)
            {
                case "GetCurrentUserSid":
                    uniqueUserAttributeValue = await this.helper.GetCurrentUserSidAsync().ConfigureAwait(false);
                    break;
                case "GetCurrentUserUpn":
                    uniqueUserAttributeValue = await this.helper.GetLoggedInUserUpnAsync().ConfigureAwait(false);
                    break;
                case "GetCurrentUserEmailId":
                    uniqueUserAttributeValue = await this.helper.GetLoggedInUserEmailIdAsync().ConfigureAwait(false);
                    break;
                case "GetCurrentUserGuid":
                    uniqueUserAttributeValue = await this.helper.GetLoggedInUserGuidAsync().ConfigureAwait(false);
                    break;
                case "GetCurrentUserSamAccountName":
                    uniqueUserAttributeValue = await this.helper.GetLoggedInUserSamAccountNameAsync().ConfigureAwait(false);
                    break;
            }

            return uniqueUserAttributeValue;
        }

        /// <summary>
        /// Activates Notification through IPC.
        /// </summary>
        /// <returns>VOID</returns>
        private async Task ActivateNotificationAsync(Toast toastEntity)
        {
            // Exceptions are logged and swallowed, so a failed toast never aborts reassignment or
            // the finally cleanup.
            try
            {
                this.logger.LogDebug("Activating Toast Notification.");
                await this.ipcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.Notification,
                    RequestObject = toastEntity,
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while activating toast notification.");
            }
        }

        /// <summary>
        /// Launch the app for PEO users after device reassignment is done.
        /// </summary>
        private void LaunchAppForPeoAfterReassignment()
        {
            // Started without awaiting, so this method returns before the launch finishes.
            this.autoLaunchHubHandler.LaunchHubAsync(true).Forget();
        }

        private async Task PostReassignmentCompleteAsync()
        {
            try
            {
                // Reports a success to the statistics. If this call throws, the outer catch skips
                // every step below.
                await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity
                {
                    IpcTypes = IpcTypes.AddToReassignmentAttemptStatistics,
                    RequestObject = false,
                }).ConfigureAwait(false);
                var globalizationResource = new GlobalizationResource();
                await this.ActivateNotificationAsync(new Toast
                {
                    Header = globalizationResource.GetString("LanvarenLoginSuccesful"),
                    IsPersistenceRequired = false,
                    ApplicationId = "com.lanvaren.windowsprotectionagent",
                    ClearPreviousNotification = true,
                }).ConfigureAwait(false);

                // Wipe failures are caught separately, so workflow sync and the launch still run.
                try
                {
                    await this.deviceSensorWipeService.WipeAllDeviceSensorsAsync().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    this.logger.LogError(exception, "Failed to wipe device sensor data on reassignment.");
                }

                // Runs after the sensor wipe and before the launch.
                await this.SyncWorkflowsAfterReassignmentAsync().ConfigureAwait(false);
                this.LaunchAppForPeoAfterReassignment();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to perform Post Reassignment activities");
            }
        }

        /// <summary>
        /// Rollbacks back to staging user .
        /// </summary>
        /// <returns>Task</returns>
        private async Task RollbackToStagingUserAsync(bool sidReplaced)
        {
            // The flag is passed in from the catch block at the moment of failure. False means the
            // DM client SID was never changed in this attempt, so nothing is restored.
            if (sidReplaced)
            {
                await this.reassignmentHelper.RollbackSidToStagingUserSidAsync().ConfigureAwait(false);
            }
            else
            {
                this.logger.LogDebug("Skipping rollback to staging user SID.");
            }
        }

        /// <summary>
        /// Sync after device reassignment.
        /// </summary>
        private async Task SyncWorkflowsAfterReassignmentAsync()
        {
            try
            {
                // Sync is requested only when the "WORKFLOW" feature key is on. Errors are logged,
                // not rethrown, so the launch after it still runs.
                if (this.featureHelper.GetFeatureKeyValue("WORKFLOW"))
                {
                    await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = IpcTypes.SendingSyncCommandRequestToAgent }).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Workflow sync after reassignment with exception");
            }
        }
    }
}
