/*
 * Handles a silent-enrollment device command. It checks the command type and payload, parses the
 * payload into a key/value argument dictionary, forces the fixed enroll and image values and
 * validates the set, then decides whether to enroll now or store the arguments for later. When
 * enrollment goes ahead, the hub UI app is stopped first. The arguments are then copied into a
 * SilentEnrollmentRequest and published over the communication channel, and the reply decides
 * success. The same dictionary instance flows through validation, deferral storage and request
 * building, so values set during validation reach both the stored arguments and the request, and
 * every failure path inside the try, including thrown exceptions, ends as a Failed result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Common;
using EvviNo.Hub.Logging;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace VELVEREN.Win32.NortaRia.CommandHandlers.SilentEnrollment
{
    public class SilentEnrollmentCommandHandler : ICommandHandler
    {
        private readonly ILogger<SilentEnrollmentCommandHandler> logger;
        private readonly IHandleCommunication handleCommunication;
        private readonly ISilentEnrollmentParameterValidator silentEnrollmentParameterValidator;
        private readonly IManageHubUiUwpApp manageHubUiUwpApp;
        /// <summary>
        /// Used both to ask whether enrollment should wait and, when it should, to store the parsed
        /// arguments and supply the result returned for that run.
        /// </summary>
        private readonly IDeferredEnrollmentHelper deferredEnrollmentHelper;
        private readonly IHelper helper;
        /// <summary>
        /// Read only for the CheckForUserSession override, which can force the deferral path before
        /// any session test runs.
        /// </summary>
        private readonly IOverrideConfig overrideConfig;
        private readonly IArgumentHelper argumentHelper;

        public SilentEnrollmentCommandHandler(ILogger<SilentEnrollmentCommandHandler> logger,
            IHandleCommunication handleCommunication,
            ISilentEnrollmentParameterValidator silentEnrollmentParameterValidator,
            IManageHubUiUwpApp manageHubUiUwpApp,
            IDeferredEnrollmentHelper deferredEnrollmentHelper,
            IHelper helper,
            IOverrideConfig overrideConfig,
            IArgumentHelper argumentHelper)
        {
            this.logger = logger;
            this.handleCommunication = handleCommunication;
            this.silentEnrollmentParameterValidator = silentEnrollmentParameterValidator;
            this.manageHubUiUwpApp = manageHubUiUwpApp;
            this.deferredEnrollmentHelper = deferredEnrollmentHelper;
            this.helper = helper;
            this.overrideConfig = overrideConfig;
            this.argumentHelper = argumentHelper;
        }

        /// <summary>
        /// Returns Completed only when enrollment ran and the published request reported success. A
        /// deferred run returns whatever result the deferral helper produces from saving the
        /// arguments.
        /// </summary>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // The type and payload guards sit before the try block, so they return Failed directly
            // without any parsing.
            if (commandDetails.CommandType != DeviceQueueCommandType.SilentEnrollmentCommand)
            {
                this.logger.LogError("Invalid command type {commandType}.", commandDetails.CommandType);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }

            if (string.IsNullOrWhiteSpace(commandDetails.CommandPayload))
            {
                this.logger.LogError("The command payload cannot be null, empty or whitespace.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }

            try
            {
                this.logger.LogInformation("Processing {commandType} command.", commandDetails.CommandType);
                // A JsonException from parsing is reported below as a payload parse failure, and
                // any other exception falls to the general handler.
                var arguments = this.argumentHelper.ProcessCommandLineArguments(commandDetails.CommandPayload);

                // Validation also rewrites enroll and image in this same dictionary, so every
                // later step sees the forced values.
                if (!this.ValidateSilentEnrollmentArguments(arguments))
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }

                // The override is read as text, and only a value equal to "False" ignoring case
                // sets the flag. For example, "false" or "FALSE" gives true, while "True", "0",
                // any other text or a missing override (null) gives false.
                string skipUserSessionCheckOverrideValue = this.overrideConfig.GetValue("CheckForUserSession")?.ToString();
                bool skipUserSessionCheck = skipUserSessionCheckOverrideValue != null &&
                                            skipUserSessionCheckOverrideValue.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase);

                this.logger.LogInformation("Defer Check - skipUserSessionCheck: {SkipUserSessionCheck}", skipUserSessionCheck);

                bool shouldSaveArgumentsInDbAndSkipEnrollment = false;

                // With the flag set, the server and active-session tests are bypassed and the
                // arguments are saved instead of enrolling.
                if (skipUserSessionCheck)
                {
                    shouldSaveArgumentsInDbAndSkipEnrollment = true;
                }
                else
                {
                    // On a Windows Server or with an active session, enrollment proceeds
                    // immediately, and the short-circuit skips the session check entirely on a
                    // server. Only when neither holds does the deferral helper decide.
                    var isServerOrActiveSession = this.helper.IsWindowsServer() || this.helper.CheckForActiveSesion();
                    this.logger.LogDebug("Defer Check - isServerOrActiveSession: {IsServerOrActiveSession}", isServerOrActiveSession);
                    if (!isServerOrActiveSession)
                    {
                        shouldSaveArgumentsInDbAndSkipEnrollment = await this.deferredEnrollmentHelper.ShouldDeferEnrollAsync(false).ConfigureAwait(false);
                    }
                }

                this.logger.LogDebug("Defer Check - shouldSaveArgumentsInDbAndSkipEnrollment: {ShouldSaveArgumentsInDbAndSkipEnrollment}", shouldSaveArgumentsInDbAndSkipEnrollment);

                if (shouldSaveArgumentsInDbAndSkipEnrollment)
                {
                    // Enrollment is skipped here, so the hub UI is not stopped and no request is
                    // published.
                    return await this.deferredEnrollmentHelper.SaveArgumentsInDbAsync(arguments).ConfigureAwait(false);
                }

                // stop the hubui before enroll
                await this.manageHubUiUwpApp.StopHubUiAsync(showMessage: false).ConfigureAwait(false);

                // A false result covers both a null reply and a reply whose IsOperationSuccessful
                // is false.
                var isEnrollSuccessful = await this.HandleSilentEnrollAsync(arguments).ConfigureAwait(false);
                if (!isEnrollSuccessful)
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
                }
            }
            catch (JsonException ex)
            {
                this.logger.LogError(ex, "Failed to parse the command payload.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "An unexpected exception occured during the SilentEnrollmentCommandHandler.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
        }

        /// <summary>
        /// Starts the communication client, builds the request and publishes it with the current
        /// correlation context, awaiting a SilentEnrollmentResponse. Exceptions from starting or
        /// publishing propagate to ProcessCommandAsync, which turns them into Failed.
        /// </summary>
        private async Task<bool> HandleSilentEnrollAsync(Dictionary<string, string> arguments)
        {
            await this.handleCommunication.StartAsync(System.Threading.CancellationToken.None).ConfigureAwait(false);

            var request = this.ConvertSilentEnrollmentParametersToRequest(arguments);

            var silentEnrollmentResponse = await this.handleCommunication.PublishRequestAsync<
                SilentEnrollmentRequest,
                SilentEnrollmentResponse>(
                    request,
                    CorrelationContext.Current).ConfigureAwait(false);

            // A null response counts as failure through the ?? false fallback, so true needs a
            // non-null response flagged successful.
            if (!(silentEnrollmentResponse?.IsOperationSuccessful ?? false))
            {
                this.logger.LogError("ProcessCommand enrollment failed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mutates the caller's dictionary before validating: enroll is forced to "y" and image to
        /// "n", overwriting any payload values, so a payload with image=y ends with image=n. The
        /// validator then checks the complete set, and a false result is logged and returned.
        /// </summary>
        private bool ValidateSilentEnrollmentArguments(Dictionary<string, string> arguments)
        {
            // Assign default required params
            arguments["enroll"] = "y";
            arguments["image"] = "n";

            if (!this.silentEnrollmentParameterValidator.Validate(arguments))
            {
                this.logger.LogError("Invalid parameters for silent enrollment.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies only the listed keys that are present into the request; absent keys leave the
        /// matching property at its default, and unlisted keys are dropped. Lookups use the
        /// dictionary's own key comparer, so key case must match however the argument helper built
        /// it. On the path through ProcessCommandAsync, Enroll and Image are always filled because
        /// validation set them.
        /// </summary>
        private SilentEnrollmentRequest ConvertSilentEnrollmentParametersToRequest(Dictionary<string, string> arguments)
        {
            var enrollRequest = new SilentEnrollmentRequest();

            if (arguments.TryGetValue("enroll", out string enrollValue))
            {
                enrollRequest.Enroll = enrollValue;
            }

            if (arguments.TryGetValue("image", out string imageValue))
            {
                enrollRequest.Image = imageValue;
            }

            if (arguments.TryGetValue("server", out string serverValue))
            {
                enrollRequest.Server = serverValue;
            }

            if (arguments.TryGetValue("lgname", out string lgNameValue))
            {
                enrollRequest.LgName = lgNameValue;
            }

            if (arguments.TryGetValue("username", out string usernameValue))
            {
                enrollRequest.Username = usernameValue;
            }

            if (arguments.TryGetValue("password", out string passwordValue))
            {
                enrollRequest.Password = passwordValue;
            }

            if (arguments.TryGetValue("assigntologgedinuser", out string assignUserValue))
            {
                enrollRequest.AssignToLoggedInUser = assignUserValue;
            }

            if (arguments.TryGetValue("stageusername", out string stageUsernameValue))
            {
                enrollRequest.StageUsername = stageUsernameValue;
            }

            if (arguments.TryGetValue("securitytype", out string securityTypeValue))
            {
                enrollRequest.SecurityType = securityTypeValue;
            }

            if (arguments.TryGetValue("stageemailusername", out string stageEmailUsernameValue))
            {
                enrollRequest.StageEmailUsername = stageEmailUsernameValue;
            }

            if (arguments.TryGetValue("stagepassword", out string stagePasswordValue))
            {
                enrollRequest.StagePassword = stagePasswordValue;
            }

            if (arguments.TryGetValue("stageemail", out string stageEmailValue))
            {
                enrollRequest.StageEmail = stageEmailValue;
            }

            if (arguments.TryGetValue("deviceownershiptype", out string deviceOwnershipTypeValue))
            {
                enrollRequest.DeviceOwnershipType = deviceOwnershipTypeValue;
            }

            if (arguments.TryGetValue("rebootnonotify", out string rebootNoNotifyValue))
            {
                enrollRequest.RebootNoNotify = rebootNoNotifyValue;
            }

            return enrollRequest;
        }
    }
}
