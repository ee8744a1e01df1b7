/*
 * Runs a device's command check-in cycle against the management server. Each check-in posts a
 * signed request, and each command in the reply is parsed, optionally acknowledged before and
 * after it runs, and dispatched to a handler made by the command factory. The reply to each
 * acknowledgement becomes the next command. A 401 leads to an enrollment-status check that may run
 * a restricted fresh-start command. A 403 may publish a recovery event and returns the sentinel
 * string "Forbidden", which ends processing. A null or empty reply means no more commands.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.UserInfo;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common;

namespace VELVEREN.Win32.NortaRia
{
    public class RequestHandler : INortaRiaRequestHandler
    {
        private readonly ICommandHandlerFactory commandHandlerFactory;
        private readonly IFetchEnrollmentStatus enrollmentStatusHelper;
        private readonly IHelper helper;
        private readonly IHandleCommunication handleCommunication;
        private readonly IMessageHandler messageHandler;
        private readonly IUemSecureRestClient restClient;
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IFetchUserInfo fetchUserInfo;
        private readonly ILogger<RequestHandler> logger;

        public RequestHandler(IHelper helper,
            IUnifiedHelper unifiedHelper,
            IMessageHandler messageHandler,
            IHandleCommunication handleCommunication,
            ICommandHandlerFactory commandHandlerFactory,
            IFetchEnrollmentStatus enrollmentStatusHelper,
            IUemSecureRestClient restClient,
            IFetchUserInfo fetchUserInfo,

            ILogger<RequestHandler> logger)
        {
            this.helper = helper;
            this.unifiedHelper = unifiedHelper;
            this.messageHandler = messageHandler;
            this.handleCommunication = handleCommunication;
            this.commandHandlerFactory = commandHandlerFactory;
            this.enrollmentStatusHelper = enrollmentStatusHelper;
            this.restClient = restClient;
            this.fetchUserInfo = fetchUserInfo;
            this.logger = logger;
        }

        /// <summary>
        /// Returns false only when a check-in reported the Forbidden stop. Otherwise it returns
        /// true, including when there were no commands. With onlyAllowUnenroll the loop ends after
        /// one check-in. Exceptions from the handler propagate to the caller.
        /// </summary>
        public async Task<bool> ProcessRequestAsync(bool onlyAllowUnenroll)
        {
            logger.LogInformation("Starting Command processing...");
            var current = true;
            while (current)
            {
                var (continueProcessing, shouldStop) = await ProcessRequestHandlerAsync(onlyAllowUnenroll).ConfigureAwait(false);
                current = continueProcessing;
                if (shouldStop)
                {
                    return false;
                }
                if (!current || onlyAllowUnenroll)
                {
                    break;
                }
            }

            return true;
        }



        /// <summary>
        /// Sends one check-in and gets back a command string. Results: the response body on
        /// success, empty when the REST client returns no response, "Forbidden" on 403, and null on
        /// 401, on any other failed status, or on an exception. The caller treats null and empty
        /// alike.
        /// </summary>
        private async Task<string> GetCommandAsync(bool deviceModeCheckin = false)
        {
            try
            {
                // Getting commands
                var hmacProcessorUrl = "https://" + helper.GetServerName() + "/deviceservices/awmdmsdk/v3/processor";
                var udid = await unifiedHelper.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
                // A blank UDID is only logged; the request is still built and posted with it.
                if (string.IsNullOrWhiteSpace(udid))
                {
                    logger.LogInformation("UDID is empty");
                }
                else
                {
                    logger.LogInformation("UDID received");
                }

                // deviceModeCheckin is set by the caller when no user is logged on, and it is
                // forwarded to build the request body.
                var postRequest = await messageHandler.GetWebRequestAsync(udid, deviceModeCheckin).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(postRequest))
                {
                    logger.LogInformation("Post web request is empty");
                }
                else
                {
                    logger.LogInformation("Post web request data received");
                }

                logger.LogInformation("Posting to HMac URL : {hmacProcessorUrl}", hmacProcessorUrl);
                // Any pending user-info request is completed before the check-in is posted.
                await fetchUserInfo.CompletePendingUserInfoRequestAsync().ConfigureAwait(false);
                var response = await restClient.PostAsXmlAsync(hmacProcessorUrl, postRequest).ConfigureAwait(false);
                if (response == null)
                {
                    return string.Empty;
                }
                // The body is read before the status is checked, but it is returned only for a
                // success status.
                var responseString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return await HandleUnauthorizedAsync().ConfigureAwait(false);
                }

                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    return await HandleForbiddenAsync().ConfigureAwait(false);
                }

                if (!response.IsSuccessStatusCode)
                {
                    logger.LogError("Check for Command failed, server returned status code : {StatusCode}", response.StatusCode);
                    return null;
                }

                return responseString;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }

            return null;
        }

        /// <summary>
        /// Runs the FRESH_START_RESTRICTED handler directly instead of going through the server.
        /// The payload is the JSON array ["force-uninstall=N","msiexecuninstall=N"].
        /// </summary>
        private Task BreakMdmAsync()
        {
            var commandHandler = commandHandlerFactory.CreateObject(DeviceQueueCommandType.FRESH_START_RESTRICTED);
            return commandHandler.ProcessCommandAsync(new ProcessCommandEntity()
            {
                CommandPayload = JsonConvert.SerializeObject(new string[]
                    {"force-uninstall=N", "msiexecuninstall=N"})
            });
        }

        /// <summary>
        /// Only Enrolled, InstallSuccess, UnEnrolled and UnEnrolling lead to the fresh start; every
        /// other status leaves the device as it is.
        /// </summary>
        private bool CheckIfBreakMdmRequired(AwEnrollmentStatus awEnrollmentStatus)
        {
            if (awEnrollmentStatus == AwEnrollmentStatus.Enrolled ||
                awEnrollmentStatus == AwEnrollmentStatus.InstallSuccess ||
                awEnrollmentStatus == AwEnrollmentStatus.UnEnrolled ||
                awEnrollmentStatus == AwEnrollmentStatus.UnEnrolling)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The recovery event is published only when the agent runs as a service. In every case the
        /// method returns "Forbidden", which the caller compares ordinally to stop processing.
        /// </summary>
        private async Task<string> HandleForbiddenAsync()
        {
            if (await unifiedHelper.Handler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == AgentBehaviourType.Service)
            {
                logger.LogInformation("Publishing HMAC Recovery request to TaskScheduler.");
                await handleCommunication.PublishEventAsync("LORDADEX.Hub.Hmac.Recovery").ConfigureAwait(false);
            }

            logger.LogError("Returning with Forbidden Error.");
            return "Forbidden";
        }

        /// <summary>
        /// Looks up the enrollment status by UDID and may break the MDM enrollment. It always
        /// returns null, so a 401 from the check-in looks like "no commands" to the caller.
        /// </summary>
        private async Task<string> HandleUnauthorizedAsync()
        {
            logger.LogInformation("Handling 401 from the server.");
            var udid = await unifiedHelper.Handler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var deviceEnrollmentStatus = await enrollmentStatusHelper.GetEnrollmentStatusAsync(udid).ConfigureAwait(false);
            logger.LogInformation("Current Device Enrollment status : {deviceEnrollmentStatus}", deviceEnrollmentStatus);
            if (CheckIfBreakMdmRequired(deviceEnrollmentStatus))
            {
                await BreakMdmAsync().ConfigureAwait(false);
            }
            return null;
        }

        /// <summary>
        /// Returns (continueProcessing, shouldStop). Every normal path returns continueProcessing
        /// as false, and shouldStop is true only for Forbidden. Exceptions are logged and rethrown.
        /// </summary>
        private async Task<(bool continueProcessing, bool shouldStop)> ProcessRequestHandlerAsync(bool onlyAllowUnenroll)
        {
            try
            {
                var checkinImmediately = !helper.IsLoggedOn();
                if (checkinImmediately)
                {
                    logger.LogInformation("No active user session found. Attempting to get device commands.");
                }

                var requestString = await GetCommandAsync(checkinImmediately).ConfigureAwait(false);
                if (string.Equals(requestString, "Forbidden", StringComparison.Ordinal))
                {
                    logger.LogInformation("HMAC forbidden; stopping command processing without queue recheck.");
                    return (false, true);
                }
                // With onlyAllowUnenroll the check-in is still sent, but any command it returns is
                // not processed here.
                if (string.IsNullOrEmpty(requestString) || onlyAllowUnenroll)
                {
                    logger.LogInformation("No more commands.");
                    return (false, false);
                }
                // Commands are chained. Each response from an acknowledgement is itself the next
                // command, and the loop ends when a response is null or empty.
                while (string.IsNullOrEmpty(requestString) == false)
                {
                    var (commandEntity, result, response) = await ProcessCommandAsync(requestString).ConfigureAwait(false);
                    requestString = response;

                    logger.LogInformation("Command result: {result}. Type: {commandType}, udid: {commandUdid}, Profile udid: {profileUdid}", result.ExecutionStatus, commandEntity.CommandType, commandEntity.CommandUdid, commandEntity.ProfileUdid);
                    if (!string.IsNullOrEmpty(result.Logs))
                    {
                        logger.LogDebug("Command execution logs : {ResultLogs}", result.Logs);
                    }
                    // A post-execution acknowledgement reports success only when the handler's
                    // status is Success. Its reply replaces requestString, so it decides whether
                    // another command follows.
                    if (unifiedHelper.Handler.IsCommandPostAckRequired(commandEntity.CommandType))
                    {
                        requestString = await unifiedHelper.SendAcknowledgementAsync(commandEntity, result.ExecutionStatus == ExecutionStatus.Success)
                                                   .ConfigureAwait(false);
                        // The literal string "Unauthorized" from an acknowledgement is handled
                        // like a 401, and processing ends without a stop signal.
                        if (requestString == "Unauthorized")
                        {
                            await HandleUnauthorizedAsync().ConfigureAwait(false);
                            return (false, false);
                        }
                    }
                }

                logger.LogInformation("No more commands.");
                return (false, false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Parses the command, and if required sends a pre-execution acknowledgement marked as
        /// success before the handler runs. When that acknowledgement returns "Unauthorized", the
        /// handler is skipped and a Failure result is returned. Otherwise the acknowledgement's
        /// reply replaces commandString and is returned as the response.
        /// </summary>
        private async Task<(ProcessCommandEntity commandEntity, ExecutionResult result, string response)> ProcessCommandAsync(string commandString)
        {
            var commandEntity = messageHandler.GetCommandEntityFromResponseData(commandString);
            logger.LogInformation("Processing command. Type: {CommandType} Udid: {CommandUdid}", commandEntity.CommandType, commandEntity.CommandUdid);
            if (unifiedHelper.Handler.IsCommandPreAckRequired(commandEntity.CommandType))
            {
                commandString = await unifiedHelper.SendAcknowledgementAsync(commandEntity, true).ConfigureAwait(false);
                if (commandString == "Unauthorized")
                {
                    await HandleUnauthorizedAsync().ConfigureAwait(false);
                    return (commandEntity, new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failure }, commandString);
                }
            }
            var handler = commandHandlerFactory.CreateObject(commandEntity.CommandType);
            var result = await handler.ProcessCommandAsync(commandEntity).ConfigureAwait(false);
            return (commandEntity, result, commandString);
        }
    }
}
