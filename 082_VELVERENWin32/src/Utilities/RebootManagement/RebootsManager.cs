/*
 * Listens on two IPC channels and turns reboot messages into changes to persisted agent settings,
 * to the per-resource registry entries, and into calls on the reboot evaluator. The plain channel
 * carries the user's answer to a reboot notification, either reboot now or one of three snooze
 * lengths. The secure channel carries system reboot requests to initiate, add apps, reset or stop.
 * Settings keyed "RebootManagement.Deadline", "Timeout", "Snooze" and "IsRebootFired" are the
 * shared state: the earliest deadline lives in settings while per-app entries live in the
 * registry, and several paths end by running EvaluateAsync. Both handlers return null for message
 * types they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Agent.Entity.SystemReboot;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using Core.Business;
using Core.Model;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.RebootManagement
{
    public class RebootsManager : IManageReboots
    {
        private readonly IAgentSettingBusiness agentSettingsBusiness;

        private readonly IPerformRebootRegistryOperations rebootRegistryOperation;

        private readonly IEvaluateReboot evaluateReboot;

        private readonly IFeatureHelper featureHelper;

        private readonly ILogger<RebootsManager> logger;

        /// <summary>
        /// The handlers are subscribed here, so messages can arrive as soon as an instance exists;
        /// the two providers themselves are not stored.
        /// </summary>
        public RebootsManager(IIpcMessageProvider ipcMessageProvider, IIpcSecureMessageProvider ipcSecureMessageProvider, IAgentSettingBusiness agentSettingBusiness, IPerformRebootRegistryOperations rebootRegistryOperation,  IEvaluateReboot evaluateReboot, IFeatureHelper featureHelper,
            ILogger<RebootsManager> logger)
        {
            agentSettingsBusiness = agentSettingBusiness;
            this.rebootRegistryOperation = rebootRegistryOperation;
            this.evaluateReboot = evaluateReboot;
            this.featureHelper = featureHelper;
            this.logger = logger;

            ipcMessageProvider.OnMessageAsync += OnIpcMessageAsync;
            ipcSecureMessageProvider.OnMessageAsync += OnSecureIpcMessageAsync;
        }

        private async Task<IpcResponse> OnIpcMessageAsync(IpcEntity request, CancellationToken cancellation)
        {
            if (request.IpcTypes == IpcTypes.ExecuteRebootNotification)
            {
                await HandleRebootNotificationAsync(request).ConfigureAwait(false);
                // Success is returned whenever the handler completes, and because the handler logs
                // its own errors, a failed snooze or reboot still answers Success.
                return new IpcResponse { Response = "Success" };
            }

            return null;
        }

        private async Task<IpcResponse> OnSecureIpcMessageAsync(IpcEntity request, CancellationToken cancellation)
        {
            if (request.IpcTypes == IpcTypes.SystemReboot)
            {
                // The request payload is parsed from its text form as JSON; a null result fails
                // inside UpdateAppRebootInformationAsync and produces the Fail response there,
                // unless the enhanced-reboot flag returns first.
                var systemRebootInput = JsonConvert.DeserializeObject<SystemRebootInput>(request.RequestObject.ToString());
                return await UpdateAppRebootInformationAsync(systemRebootInput).ConfigureAwait(false);
            }

            return null;
        }

        private async Task HandleRebootNotificationAsync(IpcEntity inputEntity)
        {
            try
            {
                var rebootNotificationResponse = JsonConvert.DeserializeObject<RebootNotificationResponse>(inputEntity.RequestObject?.ToString());
                if (rebootNotificationResponse == null)
                {
                    logger.LogError("Failed to get reboot response, entity null");
                    return;
                }

                // Response values other than these four are ignored.
                switch (rebootNotificationResponse.SnoozeTime)
                {
                    case RebootResponseType.RebootNow:
                        // Uses the same timeout of 300 that an InitiateReboot request without a
                        // Timeout falls back to.
                        await InitiateRebootAsync(300).ConfigureAwait(false);
                        return;

                    case RebootResponseType.Snooze15Minutes:
                    case RebootResponseType.Snooze1Hour:
                    case RebootResponseType.SnoozeTomorrow:
                        // The new snooze is saved before EvaluateAsync runs, so the saved value is
                        // already in place when evaluation happens.
                        await UpdateSnoozeTimeAsync(rebootNotificationResponse.SnoozeTime).ConfigureAwait(false);
                        await evaluateReboot.EvaluateAsync().ConfigureAwait(false);
                        return;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting the response from reboot notifications");
            }
        }

        public async Task UpdateSnoozeTimeAsync(RebootResponseType responseSnoozeTime)
        {
            try
            {
                // A response other than the three snooze values leaves the default DateTime, which
                // is then saved as "0001-01-01T00:00:00Z".
                var snoozeTime = default(DateTime);
                switch (responseSnoozeTime)
                {
                    case RebootResponseType.Snooze1Hour:
                        snoozeTime = DateTime.UtcNow.AddHours(1);
                        break;
                    case RebootResponseType.Snooze15Minutes:
                        snoozeTime = DateTime.UtcNow.AddMinutes(15);
                        break;
                    case RebootResponseType.SnoozeTomorrow:
                        snoozeTime = DateTime.UtcNow.AddDays(1);
                        break;
                }

                // Snooze15Minutes at 10:00:00 UTC, for example, stores "…T10:15:00Z" under
                // RebootManagement.Snooze and replaces any earlier snooze.
                var snoozeValue = snoozeTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                await agentSettingsBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "RebootManagement.Snooze",
                    Value = snoozeValue,
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Not able to update the snooze time");
            }
        }

        public Task InitiateRebootAsync(int timeout)
        {
            return evaluateReboot.InitiateRebootAsync(timeout, false);
        }

        public async Task DeleteRebootSettingsAsync()
        {
            // IsRebootFired is not in this list; the ResetReboot case deletes it on its own.
            var persistedSettings = new List<string>
            {
                "RebootManagement.Timeout",
                "RebootManagement.Deadline",
                "RebootManagement.Snooze",
            };

            foreach (var settings in persistedSettings)
            {
                try
                {
                    // Each key is read before it is deleted and has its own try, so a failure on
                    // one key does not stop the rest.
                    var value = await agentSettingsBusiness.GetSettingsAsync(settings).ConfigureAwait(false);
                    if (value != null)
                    {
                        await agentSettingsBusiness.DeleteAgentSettingAsync(settings).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Unable to delete the reboot settings {settings}", settings);
                }
            }
        }

        private async Task<IpcResponse> UpdateAppRebootInformationAsync(SystemRebootInput systemRebootInput)
        {
            var response = new IpcResponse();
            try
            {
                // Return without evaluating Helper reboot manager For Enhanced Reboot
                if (await featureHelper.IsFeatureEnabledAsync("EnhancedRebootToast").ConfigureAwait(false))
                {
                    logger.LogInformation("Reboot requests handled using enhanced reboot.");
                    response.Response = "Success";
                    return response;
                }

                // Both settings are read once before the switch, so later cases work with these
                // values even after they change the stored settings.
                var oldDeadlineString = await agentSettingsBusiness.GetSettingAsync("RebootManagement.Deadline", null).ConfigureAwait(false);
                var isRebootFired = await agentSettingsBusiness.GetSettingAsync("RebootManagement.IsRebootFired", null).ConfigureAwait(false);

                switch (systemRebootInput.RebootRequestType)
                {
                    case RebootRequestType.InitiateReboot:
                        var timeout = 300;
                        var initiateTimeout = systemRebootInput.Timeout;
                        if (!string.IsNullOrWhiteSpace(initiateTimeout))
                        {
                            // int.Parse throws on non-numeric text, which ends in the catch below
                            // and a Fail response.
                            timeout = int.Parse(initiateTimeout);
                        }

                        await InitiateRebootAsync(timeout).ConfigureAwait(false);
                        break;

                    case RebootRequestType.UpdateApps:
                        // Only the text "true", in any letter case, blocks the update; a missing
                        // value or any other text lets it through.
                        if (isRebootFired != null && isRebootFired.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                        {
                            logger.LogInformation("Reboot already fired. Unable to process reboot request.");
                            response.Response = "Fail";
                            return response;
                        }

                        // The registry entries are written every time, but settings change only
                        // when there is no stored deadline or the new one is earlier. With 18:00
                        // stored, a 17:00 request saves and evaluates, while a 19:00 request keeps
                        // 18:00 and skips evaluation.
                        rebootRegistryOperation.CreateRebootRegistry(systemRebootInput);
                        if (string.IsNullOrWhiteSpace(oldDeadlineString) ||
                            Convert.ToDateTime(oldDeadlineString) > Convert.ToDateTime(systemRebootInput.Deadline))
                        {
                            await agentSettingsBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = "RebootManagement.Deadline", Value = systemRebootInput.Deadline }).ConfigureAwait(false);
                            await agentSettingsBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = "RebootManagement.Timeout", Value = systemRebootInput.Timeout }).ConfigureAwait(false);
                            await evaluateReboot.EvaluateAsync().ConfigureAwait(false);
                        }

                        break;

                    case RebootRequestType.ResetReboot:
                        // Registry entries and reboot settings are cleared only when the reboot
                        // flag is missing or "false"; IsRebootFired itself is deleted below in
                        // every case.
                        if (isRebootFired == null || isRebootFired.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                        {
                            logger.LogInformation("Reboot is not fired from agent...Resetting reboot request ");
                            rebootRegistryOperation.RemoveRebootRegistry();
                            await DeleteRebootSettingsAsync().ConfigureAwait(false);
                        }

                        try
                        {
                            var deleteValue = await agentSettingsBusiness.GetSettingsAsync("RebootManagement.IsRebootFired").ConfigureAwait(false);
                            if (deleteValue != null)
                            {
                                await agentSettingsBusiness.DeleteAgentSettingAsync("RebootManagement.IsRebootFired").ConfigureAwait(false);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Unable to delete the key");
                        }

                        await evaluateReboot.EvaluateAsync().ConfigureAwait(false);
                        break;

                    case RebootRequestType.StopReboot:
                        if (isRebootFired != null && isRebootFired.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                        {
                            logger.LogInformation("Reboot already fired.unable to process reboot cancel request.");
                            response.Response = "Fail";
                            return response;
                        }

                        // An empty app list clears everything first, and the code then goes on
                        // through the steps below. The stored deadline was read before the clear,
                        // so the lookup below finds no entries and the settings are deleted a
                        // second time.
                        if (systemRebootInput.Apps.Count == 0)
                        {
                            rebootRegistryOperation.RemoveRebootRegistry();
                            await DeleteRebootSettingsAsync().ConfigureAwait(false);
                        }

                        // A null Apps list throws on the Count check above and ends in the Fail
                        // response.
                        rebootRegistryOperation.RemoveRebootRegistry(systemRebootInput);
                        if (!string.IsNullOrWhiteSpace(oldDeadlineString))
                        {
                            // The deadline is recomputed from the remaining entries. If the 08:00Z
                            // entry is removed and a 09:00Z entry is left, 09:00Z is stored; if
                            // none is left, all reboot settings are deleted.
                            var deadline = rebootRegistryOperation.GetDeadlineFromRegistry();
                            if (!string.IsNullOrEmpty(deadline))
                            {
                                await agentSettingsBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = "RebootManagement.Deadline", Value = deadline })
                                    .ConfigureAwait(false);
                            }
                            else
                            {
                                await DeleteRebootSettingsAsync().ConfigureAwait(false);
                            }
                        }

                        await evaluateReboot.EvaluateAsync().ConfigureAwait(false);
                        break;
                }

                // Every case that runs to completion, including InitiateReboot, answers Success;
                // only the fired-flag checks and exceptions answer Fail.
                response.Response = "Success";
                return response;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while updating reboot data");
                response.Response = "Fail";
                return response;
            }
        }
    }
}
