/*
 * Runs one device reassignment attempt for a user and returns a result carrying an event message
 * to publish. The public entry point validates the request, takes a one-slot semaphore, then runs
 * a fixed pipeline: pre-checks, user-attribute fetch, authorization against the checkout API, EULA
 * acceptance, device checkout and post actions. Each stage returns a result object, and the first
 * failure ends the attempt after the failure actions run and, where the request is interactive,
 * the UI is sent to a generic failure view. The private alreadyReassigned flag is set during
 * authorization and read by the EULA, checkout and post-action stages, which relies on the
 * semaphore keeping attempts from overlapping.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Extensions;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;
using EvviNo.Hub.Win32Agent.Common.Error.CustomException;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation
{
    /// <summary>
    /// Every path out of ReassignDeviceAsync returns a ReassignmentResult whose EventData is never
    /// null, because EventData is always replaced rather than cleared.
    /// </summary>
    public class DeviceReassignmentHandler : IReassignmentHandler
    {
        /// <summary>
        /// Holds at most one attempt at a time, so the alreadyReassigned flag belongs to the single
        /// attempt that holds the slot.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Run in enumeration order; the first failing check stops the rest.
        /// </summary>
        private readonly IEnumerable<IPreReassignmentCheck> preChecks;
        /// <summary>
        /// All of these run, in order, on every failed attempt, whatever stage it failed at.
        /// </summary>
        private readonly IEnumerable<IReassignmentFailureAction> reassignmentFailureAction;
        /// <summary>
        /// Maps an API error code to a handler that produces the event data for that failure.
        /// </summary>
        private readonly IErrorCodeHandlerFactory errorCodeHandlerFactory;
        private readonly IFetchUserAttributeFactory fetchUserAttributeFactory;
        private readonly IDeviceCheckoutApiClient deviceCheckoutApi;
        private readonly IGetEulaAcceptance eulaAcceptance;
        private readonly IEnumerable<IPostReassignmentAction> postActions;
        private readonly ILogger<DeviceReassignmentHandler> logger;
        private readonly IHandleReassignmentUi reassignmentUiHandler;

        /// <summary>
        /// Reset at the start of each attempt. It becomes true when authorization reports the
        /// device already enrolled, and the EULA and checkout stages are then skipped while post
        /// actions are told about it.
        /// </summary>
        private bool alreadyReassigned;
        /// <summary>
        /// The three collections go through NotNullOrEmpty and the other dependencies through
        /// NotNull before any field is assigned.
        /// </summary>
        public DeviceReassignmentHandler(IEnumerable<IPreReassignmentCheck> preChecks,
            IFetchUserAttributeFactory fetchUserAttributeFactory,
            IDeviceCheckoutApiClient deviceCheckoutApi,
            IGetEulaAcceptance eulaAcceptance,
            IEnumerable<IPostReassignmentAction> postActions,
            IEnumerable<IReassignmentFailureAction> reassignmentFailureAction,
            IErrorCodeHandlerFactory errorCodeHandlerFactory,
            IHandleReassignmentUi reassignmentUiHandler,
            ILogger<DeviceReassignmentHandler> logger)
        {
            Enforce.NotNullOrEmpty(preChecks, nameof(preChecks));
            Enforce.NotNull(fetchUserAttributeFactory, nameof(fetchUserAttributeFactory));
            Enforce.NotNull(deviceCheckoutApi, nameof(deviceCheckoutApi));
            Enforce.NotNull(eulaAcceptance, nameof(eulaAcceptance));
            Enforce.NotNullOrEmpty(postActions, nameof(postActions));
            Enforce.NotNullOrEmpty(reassignmentFailureAction, nameof(reassignmentFailureAction));
            Enforce.NotNull(errorCodeHandlerFactory, nameof(errorCodeHandlerFactory));
            Enforce.NotNull(reassignmentUiHandler, nameof(reassignmentUiHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.preChecks = preChecks;
            this.fetchUserAttributeFactory = fetchUserAttributeFactory;
            this.deviceCheckoutApi = deviceCheckoutApi;
            this.eulaAcceptance = eulaAcceptance;
            this.postActions = postActions;
            this.reassignmentFailureAction = reassignmentFailureAction;
            this.errorCodeHandlerFactory = errorCodeHandlerFactory;
            this.reassignmentUiHandler = reassignmentUiHandler;

            this.logger = logger;
        }

        /// <summary>
        /// Validation failures before the semaphore return at once without running failure actions
        /// or touching the UI. Any later failure runs the failure actions, and usually the UI
        /// redirect, before it returns.
        /// </summary>
        public async Task<ReassignmentResult> ReassignDeviceAsync(ReassignmentContext context, CancellationToken token)
        {
            // Stays null when the method returns before waiting, which lets the finally block tell
            // that no slot was taken.
            Task semaphoreWaitTask = null;
            // IsSuccess is set only on the success path, so every other return is reported as a
            // failure.
            ReassignmentResult reassignmentResult = new ReassignmentResult() { EventData = new ReassignmentPublishEventData() };
            try
            {
                // Checked first so a cancelled call never reaches validation; the
                // OperationCanceledException is caught below like any other exception.
                token.ThrowIfCancellationRequested();

                // Rejects Trigger.None and any cast value outside the enum. For example,
                // (Trigger)999 fails IsDefined and returns with the message "Invalid reassignment
                // trigger 999".
                if (context.Trigger == Trigger.None || !System.Enum.IsDefined(typeof(Trigger), context.Trigger))
                {
                    logger.LogError("Invalid trigger: {trigger}", context.Trigger);
                    reassignmentResult.EventData.EventMessageToPublish = "Invalid reassignment trigger " + context.Trigger;
                    return reassignmentResult;
                }

                // A null, empty or all-whitespace SID fails here, before any lock is taken.
                if (string.IsNullOrWhiteSpace(context.UserSid))
                {
                    logger.LogError("Invalid sid: {sid}", context.UserSid);
                    reassignmentResult.EventData.EventMessageToPublish = "Could not fetch user sid.";
                    return reassignmentResult;
                }

                // The task is kept so that the finally block can check whether the wait completed.
                // A wait cancelled through the token ends Canceled, and then nothing is released.
                semaphoreWaitTask = semaphore.WaitAsync(token);

                await semaphoreWaitTask.ConfigureAwait(false);

                // Cleared only after the slot is held, so a concurrent attempt cannot overwrite it
                // mid-run.
                alreadyReassigned = false;

                token.ThrowIfCancellationRequested();

                logger.LogInformation("Device Reassignment attempt starting for trigger: {trigger}, userSid: {sid}", context.Trigger, context.UserSid);

                // With the multi-user feature off, the attempt throws here, and the catch below
                // turns that into a failure result and the failure UI.
                if (!context.MultiUserFeatureEnabled)
                {
                    throw new NotSupportedException("Legacy Checkout is not implemented yet in Device Reassignment Handler");
                }

                // A failing pre-check runs the failure actions but does not redirect the UI,
                // unlike the later stages.
                var reassignmentPrecheckResult = await RunPreChecksAsync(context, token).ConfigureAwait(false);
                if (!reassignmentPrecheckResult.IsSuccess)
                {
                    await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                    return reassignmentPrecheckResult;
                }

                // The primary attribute is skipped when UseFallbackOnly is true, for example on a
                // non-domain-joined device or on a Retry trigger.
                var userAttributeResult = await FetchUserAttributeAsync(context, token, useFallbackOnly: UseFallbackOnly(context)).ConfigureAwait(false);
                if (!userAttributeResult.IsSuccess)
                {
                    await PublishFailureToUiAsync(context).ConfigureAwait(false);
                    await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                    return userAttributeResult;
                }

                // Succeeds either with a real authorization response or, when the device is
                // already enrolled, with an empty response and alreadyReassigned set.
                var userAuthResult = await AuthorizeUserAsync(context, userAttributeResult.UserAttributeData, token).ConfigureAwait(false);
                if (!userAuthResult.IsSuccess)
                {
                    await PublishFailureToUiAsync(context).ConfigureAwait(false);
                    await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                    return userAuthResult;
                }
                var userSwitchAuthorizationResponse = userAuthResult.AuthorizationResponse;

                // Returns a bare bool, so the event message for a rejected EULA is built here
                // rather than in HandleEulaAsync.
                var eulaResult = await HandleEulaAsync(context, userSwitchAuthorizationResponse, token).ConfigureAwait(false);
                if (!eulaResult)
                {
                    // Forces the redirect in PublishFailureToUiAsync, because a EULA prompt
                    // involved the user even if the request was not marked interactive.
                    context.IsReassignmentUserInteractive = true;
                    await PublishFailureToUiAsync(context).ConfigureAwait(false);
                    await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                    reassignmentResult.EventData = new ReassignmentPublishEventData()
                    {
                        EventMessageToPublish = "EULA was not accepted by user."
                    };
                    return reassignmentResult;
                }

                var checkoutResult = await CheckoutDeviceAsync(context, userSwitchAuthorizationResponse, token).ConfigureAwait(false);
                if (!checkoutResult.IsSuccess)
                {
                    await PublishFailureToUiAsync(context).ConfigureAwait(false);
                    await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                    return checkoutResult;
                }
                var deviceCheckoutResponse = checkoutResult.CheckoutResponse;

                // A post-action failure runs the failure actions but leaves the UI alone, and it
                // publishes a POST_CHECKIN_ACTION_FAILED event type.
                var postActionResult = await RunPostActionsAsync(context, deviceCheckoutResponse, token).ConfigureAwait(false);
                if (!postActionResult)
                {
                    await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                    reassignmentResult.EventData = new ReassignmentPublishEventData()
                    {
                        EventMessageToPublish = "Failed to run all post reassignment actions.",
                        EventType = DeviceEventTypes.POST_CHECKIN_ACTION_FAILED
                    };
                    return reassignmentResult;
                }

                logger.LogInformation("Device Reassignment completed successfully");
                reassignmentResult.EventData = new ReassignmentPublishEventData()
                {
                    EventMessageToPublish = "Device reassignment completed successfuly."
                };
                // Reached only after every stage succeeded, including the case where the device
                // was already enrolled and checkout was skipped.
                reassignmentResult.IsSuccess = true;
                return reassignmentResult;
            }
            catch (Exception e)
            {
                // Catches cancellation as well as stage exceptions. The failure actions run before
                // the UI decision, the reverse of the order on normal failure paths.
                logger.LogError(e, "Failed to completed Device Reassignment for trigger {trigger}, userSid: {sid}", context.Trigger, context.UserSid);
                await RunReassignmentLoggerAsync(context).ConfigureAwait(false);
                // Only RequestNotHandledException skips the UI redirect. Every other exception
                // redirects when the request is interactive.
                if (e is RequestNotHandledException)
                {
                    // Do not change UI view in this case
                }
                else
                {
                    await PublishFailureToUiAsync(context).ConfigureAwait(false);
                }
                reassignmentResult.EventData = new ReassignmentPublishEventData()
                {
                    EventMessageToPublish = "Failed to complete device reassignment due to unhandled exception."
                };
                return reassignmentResult;
            }
            finally
            {
                // Releases only a wait that actually completed, so early returns and a cancelled
                // wait never over-release the one-slot semaphore.
                if (semaphoreWaitTask?.Status == TaskStatus.RanToCompletion)
                {
                    semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Returns the failing check's own result unchanged, so its event data reaches the caller.
        /// </summary>
        private async Task<ReassignmentResult> RunPreChecksAsync(ReassignmentContext context, CancellationToken token)
        {
            foreach (var precheck in preChecks)
            {
                var result = await precheck.RunAsync(context, token).ConfigureAwait(false);
                if (!result.IsSuccess)
                {
                    logger.LogError("Device Reassignment attempt for {trigger} failed due to failure in preCheck", context.Trigger);
                    return result;
                }
            }
            return new ReassignmentResult() { IsSuccess = true };
        }

        /// <summary>
        /// With useFallbackOnly false, the primary attribute is tried first and the fallback only
        /// if that fetch fails. With it true, only the fallback is tried.
        /// </summary>
        private async Task<UserAttributeResult> FetchUserAttributeAsync(ReassignmentContext context, CancellationToken token, bool useFallbackOnly = false)
        {
            UserAttributeResult result = new UserAttributeResult();
            if (!useFallbackOnly)
            {
                // An invalid primary attribute ends the fetch outright and does not fall back.
                if (context.Attribute == UserAttribute.None || !Enum.IsDefined(typeof(UserAttribute), context.Attribute))
                {
                    logger.LogError("Device Reassignment attempt for {trigger} failed due to invalid User attribute: {attribute}", context.Trigger, context.Attribute);
                    result.EventData = new ReassignmentPublishEventData() { EventMessageToPublish = $"Device reassignment attempt failed due to invalid user attribute {context.Attribute}" };
                    return result;
                }

                logger.LogInformation("Device Reassignment attempt for {trigger} using attribute {attribute}", context.Trigger, context.Attribute);
                // The factory picks a fetcher for the attribute kind. A successful result is
                // returned as-is without touching the fallback.
                result = await fetchUserAttributeFactory.GetInstance(context.Attribute).FetchAsync(context, token).ConfigureAwait(false);
                if (result.IsSuccess)
                {
                    return result;
                }
                logger.LogError("Device Reassignment attempt for {trigger} encountered failure in fetching {attribute}", context.Trigger, context.Attribute);
            }

            // The fallback requires UseFallbackAttribute and a defined FallbackAttribute other
            // than None. Otherwise the previous failed result, or a fresh one, is returned with
            // this message.
            if (!context.UseFallbackAttribute || context.FallbackAttribute == UserAttribute.None || !Enum.IsDefined(typeof(UserAttribute), context.FallbackAttribute))
            {
                logger.LogError("Device Reassignment attempt for {trigger} failed due to Fallback attribute not set", context.Trigger);
                result.EventData = new ReassignmentPublishEventData() { EventMessageToPublish = "Device reassignment attempt failed due to Fallback attribute not set." };
                return result;
            }
            logger.LogInformation("Device Reassignment attempt for {trigger} continuing with fallback attribute {attribute}", context.Trigger, context.FallbackAttribute);
            // The fallback fetch's result is returned whether or not it succeeded.
            result = await fetchUserAttributeFactory.GetInstance(context.FallbackAttribute).FetchAsync(context, token).ConfigureAwait(false);
            if (!result.IsSuccess)
            {
                logger.LogError("Device Reassignment attempt for {trigger} failed due to failure in fetching {attribute}", context.Trigger, context.FallbackAttribute);
            }
            return result;
        }

        /// <summary>
        /// Returns success on a direct authorization, on DEVICE_ALREADY_ENROLLED, or after a
        /// fallback authorization succeeds. Otherwise the error-code handler builds the event data.
        /// </summary>
        private async Task<UserSwitchAuthorizationResult> AuthorizeUserAsync(ReassignmentContext context, UserAttributeData userAttributeData, CancellationToken token)
        {
            var result = await deviceCheckoutApi.AuthorizeAsync(context, userAttributeData, token).ConfigureAwait(false);
            // Starts with an empty response so that callers never see a null
            // AuthorizationResponse, even on the already-enrolled path.
            UserSwitchAuthorizationResult userSwitchAuthorizationResult = new UserSwitchAuthorizationResult() { AuthorizationResponse = new Entity.Api.UserSwitchAuthorizationResponse() };
            if (result.IsSuccess)
            {
                userSwitchAuthorizationResult.AuthorizationResponse = result.Value;
                userSwitchAuthorizationResult.IsSuccess = true;
                return userSwitchAuthorizationResult;
            }

            // Null when the failure carries no API error body; that null is still passed to the
            // error handler below.
            var errorCode = result.ErrorInfo?.ApiErrorResponse?.GetErrorCode();
            // Treated as success with no new authorization data, and the later stages check
            // alreadyReassigned to skip work that needs that data.
            if (errorCode == UemApiErrorCodes.DEVICE_ALREADY_ENROLLED)
            {
                logger.LogInformation("Device is already assigned to current user on UEM");
                alreadyReassigned = true;
                userSwitchAuthorizationResult.IsSuccess = true;
                return userSwitchAuthorizationResult;
            }

            // Repeats while the API keeps answering INVALID_USER and fallback is allowed. Any
            // other code, a success, a failed fetch or cancellation ends it, and an ended loop
            // falls through to the error handling below with the latest code.
            while (!token.IsCancellationRequested && errorCode == UemApiErrorCodes.INVALID_USER && context.UseFallbackAttribute)
            {
                logger.LogError("Device Reassignment attempt for {trigger} encountered invalid credentials error from auth api using {attribute}", context.Trigger, context.Attribute);
                token.ThrowIfCancellationRequested();
                // With no fallback configured, the primary attribute is fetched again.
                var fallbackAttribute = context.FallbackAttribute == UserAttribute.None ? context.Attribute : context.FallbackAttribute;
                logger.LogInformation("Device Reassignment attempt for {trigger} continuing with fallback attribute {attribute}", context.Trigger, fallbackAttribute);
                // The fetcher is given the invalid-user UI error code before fetching, so that a
                // prompt it shows can explain the rejection.
                var fallbackResult = await fetchUserAttributeFactory.GetInstance(fallbackAttribute).SetUiErrorMessage(Common.Error.ErrorCode.DEVICE_REASSIGNMENT_FAILED_INVALID_USER).FetchAsync(context, token).ConfigureAwait(false);
                if (!fallbackResult.IsSuccess)
                {
                    logger.LogError("Device Reassignment fallback attempt for {trigger} failed due to failure in fetching {attribute}", context.Trigger, fallbackAttribute);
                    return userSwitchAuthorizationResult;
                }
                // Authorizes with the newly fetched data. The original userAttributeData is not
                // replaced, so the error record below still names the first attribute.
                var fallbackUserAuthorizeResult = await deviceCheckoutApi.AuthorizeAsync(context, fallbackResult.UserAttributeData, token).ConfigureAwait(false);
                if (fallbackUserAuthorizeResult.IsSuccess)
                {
                    userSwitchAuthorizationResult.AuthorizationResponse = fallbackUserAuthorizeResult.Value;
                    userSwitchAuthorizationResult.IsSuccess = true;
                    return userSwitchAuthorizationResult;
                }
                // Updates both the code and the result, so the error message below comes from the
                // latest attempt.
                errorCode = fallbackUserAuthorizeResult.ErrorInfo?.ApiErrorResponse?.GetErrorCode();
                result = fallbackUserAuthorizeResult;
            }

            // A null error code becomes 0 here, while GetHandler below still receives the nullable
            // value.
            var reassignmentData = new ReassignmentData()
            {
                ErrorCode = errorCode.GetValueOrDefault(),
                UniqueAttributeName = userAttributeData.Attribute.ToString(),
                ErrorMessage = result.ErrorInfo?.ApiErrorResponse?.Message
            };

            // The handler's output becomes the failure's event data, and IsSuccess stays false.
            userSwitchAuthorizationResult.EventData = await errorCodeHandlerFactory.GetHandler(errorCode).HandleErrorCodeAsync(reassignmentData).ConfigureAwait(false);

            logger.LogError("Device Reassignment attempt for {trigger} failed due to failure in auth api call", context.Trigger);

            return userSwitchAuthorizationResult;
        }

        /// <summary>
        /// Returns true, letting the attempt continue, when the device was already enrolled or the
        /// response carries no usable EULA (an id of zero or less, or blank content). Only an
        /// explicit refusal returns false.
        /// </summary>
        private async Task<bool> HandleEulaAsync(ReassignmentContext context, Entity.Api.UserSwitchAuthorizationResponse userSwitchAuthorizationResponse, CancellationToken token)
        {
            if (alreadyReassigned)
            {
                return true;
            }
            // For example, EulaContentId 0 with non-empty content skips the prompt entirely.
            if (userSwitchAuthorizationResponse.EulaContentId <= 0 || string.IsNullOrWhiteSpace(userSwitchAuthorizationResponse.EulaContent))
            {
                return true;
            }
            var eulaAcceptanceResult = await eulaAcceptance.GetAcceptanceAsync(userSwitchAuthorizationResponse.EulaContentId, userSwitchAuthorizationResponse.EulaContent, token);
            if (!eulaAcceptanceResult)
            {
                logger.LogError("Device Reassignment attempt for {trigger} failed due to failure in EULA acceptance, EULA id: {eulaId}", context.Trigger, userSwitchAuthorizationResponse.EulaContentId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls the checkout API only when authorization produced a one-time token. API failures
        /// are converted to event data through the error-code handler.
        /// </summary>
        private async Task<DeviceCheckoutResult> CheckoutDeviceAsync(ReassignmentContext context, Entity.Api.UserSwitchAuthorizationResponse userSwitchAuthorizationResponse, CancellationToken token)
        {
            DeviceCheckoutResult result = new DeviceCheckoutResult
            {
                EventData = new ReassignmentPublishEventData(),
                CheckoutResponse = new Entity.Api.DeviceCheckoutResponse()
            };
            // Succeeds with an empty CheckoutResponse, which is what post actions receive when the
            // device was already enrolled.
            if (alreadyReassigned)
            {
                result.IsSuccess = true;
                return result;
            }
            // A blank token fails the stage without calling the API.
            if (string.IsNullOrWhiteSpace(userSwitchAuthorizationResponse.AwOneTimeToken))
            {
                logger.LogError("Device Reassignment attempt for {trigger} failed due to invalid token in auth api response", context.Trigger);
                result.EventData = new ReassignmentPublishEventData()
                {
                    EventMessageToPublish = "Device checkout call failed as Authorize API returned empty OTA."
                };
                return result;
            }
            var checkoutResult = await deviceCheckoutApi.CheckoutAsync(context, userSwitchAuthorizationResponse, token).ConfigureAwait(false);
            var reassignmentData = new ReassignmentData();
            if (checkoutResult.IsFailure)
            {
                // A failure without an API error body is recorded as code 0 and handled by
                // whatever handler the factory returns for 0.
                reassignmentData.ErrorCode = checkoutResult.ErrorInfo?.ApiErrorResponse?.GetErrorCode() ?? 0;
                reassignmentData.ErrorMessage = checkoutResult.ErrorInfo?.ApiErrorResponse?.Message;
                logger.LogError("Device Reassignment attempt for {trigger} failed due to failure in checkout api call", context.Trigger);
                result.EventData = await errorCodeHandlerFactory.GetHandler(reassignmentData.ErrorCode).HandleErrorCodeAsync(reassignmentData);
                return result;
            }
            result.IsSuccess = true;
            result.CheckoutResponse = checkoutResult.Value;
            return result;
        }

        /// <summary>
        /// Stops at the first action that returns false, so later actions do not run for that
        /// attempt.
        /// </summary>
        private async Task<bool> RunPostActionsAsync(ReassignmentContext context, Entity.Api.DeviceCheckoutResponse deviceCheckoutResponse, CancellationToken token)
        {
            foreach (var postAction in postActions)
            {
                // Each action receives alreadyReassigned, because in that case the checkout
                // response is empty.
                var postActionResult = await postAction.RunAsync(context, deviceCheckoutResponse, alreadyReassigned, token).ConfigureAwait(false);
                if (!postActionResult)
                {
                    logger.LogError("Device Reassignment attempt for {trigger} failed due to failure in post action", context.Trigger);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs every failure action in sequence. An exception from one stops the rest and
        /// propagates to the caller.
        /// </summary>
        private async Task RunReassignmentLoggerAsync(ReassignmentContext context)
        {
            foreach (var reassignmentFailureLogger in reassignmentFailureAction)
            {
                await reassignmentFailureLogger.HandleFailureAsync(context).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Redirects only interactive requests. Non-interactive ones get a completed task, so
        /// callers can await this either way.
        /// </summary>
        private Task PublishFailureToUiAsync(ReassignmentContext context)
        {
            if (context.IsReassignmentUserInteractive)
            {
                return reassignmentUiHandler.RedirectToGenericFailureViewAsync();
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Non-domain-joined devices always use only the fallback attribute. Domain-joined devices
        /// do so only on a Retry trigger, so, for example, a domain-joined device with any other
        /// trigger tries the primary attribute first.
        /// </summary>
        private bool UseFallbackOnly(ReassignmentContext context)
        {
            if (!context.IsDeviceDomainJoin)
            {
                return true;
            }
            return context.Trigger == Trigger.Retry;
        }
    }
}
