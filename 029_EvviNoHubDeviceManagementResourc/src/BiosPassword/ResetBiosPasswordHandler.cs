/*
 * Resets the BIOS password on the device and reports passwords to the management server. The bios
 * profile's payload settings supply the submitted, applied and new password values. A reset first
 * builds an XML command and runs it through the command handler created for ResetBiosPassword.
 * Only if that succeeds does the handler POST a BiosPasswordRequest to the devices gateway. The
 * POST is retried on server errors, and the outcome is folded into an ExecutionResult of Success
 * or Fail.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using Microsoft.Extensions.Logging;
using Polly;
using System.Xml.Linq;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace EvviNo.Hub.DeviceManagementResources.BiosPassword
{
    public class ResetBiosPasswordHandler : IResetBiosPasswordHandler
    {
        /// <summary>
        /// Payload setting keys read from the bios profile; a missing key yields null through
        /// TryGetValue rather than an exception.
        /// </summary>
        private const string SubmittedPasswordSettingsKey = "SubmittedPassword";
        private const string AppliedPasswordSettingsKey = "AppliedPassword";
        private const string BiosPasswordKey = "BiosPassword";
        /// <summary>
        /// Counts retries after the first try, so at most four POSTs are sent in total.
        /// </summary>
        private const int RetryAttempts = 3;

        /// <summary>
        /// The wait before retry n is RetryTimeSpan raised to n seconds, which gives waits of 2, 4
        /// and 8 seconds for the three retries.
        /// </summary>
        private const int RetryTimeSpan = 2;

        // Exponential backoff based on an initial delay of 2 seconds.

        private readonly IUemSecureRestClient restClient;
        private readonly IDeviceSettingsProvider deviceSettingsProvider;
        private readonly ILogger<ResetBiosPasswordHandler> logger;
        private readonly ICommandHandlerFactory commandHandlerFactory;

        public ResetBiosPasswordHandler(IUemSecureRestClient restClient, IDeviceSettingsProvider deviceSettingsProvider,
            ILogger<ResetBiosPasswordHandler> logger, ICommandHandlerFactory commandHandlerFactory)
        {
            this.restClient = restClient;
            this.deviceSettingsProvider = deviceSettingsProvider;
            this.logger = logger;
            this.commandHandlerFactory = commandHandlerFactory;
        }

        public async Task<ExecutionResult> UpdateAppliedBiosPasswordIfApplicableAsync(ProfilePayload profilePayload)
        {
            ExecutionResult executionResult = new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success };

            // A payload without the bios profile returns Success without contacting the server.
            if (!profilePayload.IsProfileConfigured("com.lanvaren.winrt.bios"))
            {
                return executionResult;
            }

            Dictionary<string, string> values = profilePayload.GetPayloadSettings("com.lanvaren.winrt.bios");
            // Only a present, non-empty BiosPassword triggers a server update; otherwise the
            // default Success result is returned unchanged.
            if (values.TryGetValue(BiosPasswordKey, out string applyBiosPassword) && !string.IsNullOrEmpty(applyBiosPassword))
            {
                // Reports the configured password to the server as the applied value, with no
                // submitted password.
                logger.LogDebug("Updating bios password to the server for profile uuid {Uuid}", profilePayload.Uuid);
                executionResult =
                    await UpdateBiosPasswordAsync(
                        submittedPassword: null,
                        applyBiosPassword).ConfigureAwait(false);
            }

            return executionResult;
        }

        public async Task<ExecutionResult> HandleResetBiosPasswordIfApplicableAsync(ProfilePayload profilePayload)
        {
            ExecutionResult executionResult = new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success };

            // When the profile does not call for a reset, the method reports Success without doing
            // anything.
            if (!profilePayload.IsResetBiosPasswordApplicable())
            {
                return executionResult;
            }

            logger.LogDebug("Performing bios password reset for profile uuid {Uuid}", profilePayload.Uuid);

            Dictionary<string, string> values = profilePayload.GetPayloadSettings("com.lanvaren.winrt.bios");
            // Missing keys leave these values null, and a null value then removes the value
            // attribute from its element in the XML payload.
            values.TryGetValue(SubmittedPasswordSettingsKey, out string submittedPassword);
            values.TryGetValue(AppliedPasswordSettingsKey, out string appliedPassword);

            ExecutionResult resetCommandResult =
                await ExecutedResetBiosPasswordCommandAsync(
                    submittedPassword,
                    appliedPassword);

            // The server is told about the password only after the device command succeeds; on
            // failure no request is sent and Fail is returned.
            if (resetCommandResult.ExecutionStatus == ExecutionStatus.Success)
            {
                values.TryGetValue(BiosPasswordKey, out string applyBiosPassword);
                executionResult = await UpdateBiosPasswordAsync(applyBiosPassword, submittedPassword);
            }
            else
            {
                logger.LogError("Failed to update the bios password to the device for profile {Uuid}", profilePayload.Uuid);
                executionResult = new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
            }

            return executionResult;
        }

        /// <summary>
        /// Builds the XML shape cmd/parms/submittedBiosPassword and appliedBiosPassword, each
        /// carrying the password in a value attribute. XElement escapes any XML-special characters
        /// in the passwords.
        /// </summary>
        private static string ConstructResetBiosPasswordPayload(string submittedPassword, string appliedPassword)
        {
            XElement root = new XElement("cmd");
            XElement submitPassword = new XElement("submittedBiosPassword");
            // SetAttributeValue with a null value removes the attribute, so a null password
            // produces an element with no value attribute.
            submitPassword.SetAttributeValue("value", submittedPassword);
            XElement applyPassword = new XElement("appliedBiosPassword");
            applyPassword.SetAttributeValue("value", appliedPassword);
            XElement param = new XElement("parms");
            param.Add(submitPassword);
            param.Add(applyPassword);
            root.Add(param);
            return root.ToString();
        }

        private async Task<ExecutionResult> UpdateBiosPasswordAsync(string submittedPassword, string appliedPassword)
        {
            ExecutionResult executionResult = new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success };

            // Device settings supply the host name and device id that are used to build the
            // gateway URL below.
            var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            // Retries on responses of 500, 503 or 504. It also retries on a TaskCanceledException,
            // top-level or inner, whose own token shows no cancellation request. Other status
            // codes return at once. If the exception still occurs on the last attempt, it
            // propagates to the caller.
            AsyncPolicy<HttpResponseMessage> retryPolicy = Policy
                .HandleResult<HttpResponseMessage>(message =>
                    message.StatusCode == HttpStatusCode.InternalServerError ||
                    message.StatusCode == HttpStatusCode.GatewayTimeout ||
                    message.StatusCode == HttpStatusCode.ServiceUnavailable)
                .OrInner<TaskCanceledException>(ex => !ex.CancellationToken.IsCancellationRequested)
                .WaitAndRetryAsync(RetryAttempts, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(RetryTimeSpan, retryAttempt)));

            var request = new BiosPasswordRequest
            {
                SubmittedPassword = submittedPassword,
                AppliedPassword = appliedPassword
            };

            string resetBiosPasswordUrl = $"https://{deviceSettings.HostName}" + $"/devicesgateway/devices/{deviceSettings.DeviceId}/bios/passwords";

            // The lambda issues a fresh uAuth-authenticated POST on every attempt, and the last
            // response is kept when retries run out.
            var response = await retryPolicy.ExecuteAsync(() => this.restClient
                .PostAsJsonAsync(resetBiosPasswordUrl, request, authenticationLevel: AuthenticationLevel.uAuth)).ConfigureAwait(false);

            // Any non-success status left after the retries, including a final 500, maps to Fail.
            if (response.IsSuccessStatusCode)
            {
                this.logger.LogDebug("Able to update the bios password to the server for device {DeviceId}", deviceSettings.DeviceId);
            }
            else
            {
                this.logger.LogError("Failed to update the bios password to the server for device {DeviceId}", deviceSettings.DeviceId);
                executionResult = new ExecutionResult() { ExecutionStatus = ExecutionStatus.Fail };
            }

            return executionResult;
        }

        private async Task<ExecutionResult> ExecutedResetBiosPasswordCommandAsync(string submittedPassword, string appliedPassword)
        {
            string payload = ConstructResetBiosPasswordPayload(submittedPassword, appliedPassword);

            // The same ResetBiosPassword value both selects the
            // handler and tags the entity, so the two stay consistent.
            ICommandHandler handler = commandHandlerFactory.CreateObject(DeviceQueueCommandType.ResetBiosPassword);

            ProcessCommandEntity entity = new ProcessCommandEntity()
            {
                CommandPayload = payload,
                CommandUdid = Guid.NewGuid().ToString(),
                CommandType = DeviceQueueCommandType.ResetBiosPassword
            };

            // The handler's ExecutionResult is returned as is, and the caller branches on its
            // status.
            return await handler.ProcessCommandAsync(entity).ConfigureAwait(false);
        }

    }
}
