/*
 * Recovers the agent's HMAC and, on success, launches the command processor. Each attempt first
 * asks IFetchAndSaveHmac to recover it from a recovery token stored in the database. If that
 * fails, it reads a token from the BodyText JSON under the current MDM enrollment's
 * CustomEnrollmentCompletePage registry key and requests the HMAC with it. On success it clears
 * that value and the silent-enrollment recovery-token setting. A one-slot semaphore makes attempts
 * run one at a time, and the timed overload repeats attempts until one succeeds or a deadline
 * passes.
 */
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;

namespace VELVEREN.Win32.Utilities.Hmac
{
    public class HmacAutoRecoveryHandler : IHmacAutoRecoveryHandler
    {
        private readonly IHelper helper;
        private readonly IFetchAndSaveHmac fetchAndSaveHmac;
        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IDmEnrollmentHandler omadmEnrollmentHandler;
        private readonly IAwProcess processHelper;
        private readonly ILogger<HmacAutoRecoveryHandler> logger;
        /// <summary>
        /// With one slot, overlapping calls from either overload wait until the running attempt
        /// releases it.
        /// </summary>
        private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1, 1);

        public HmacAutoRecoveryHandler(IHelper helper,
                                       IFetchAndSaveHmac fetchAndSaveHmac,
                                       IRegistryManager registryManager,
                                       IAgentSettingsProvider agentSettingsProvider,
                                       IDmEnrollmentHandler omadmEnrollmentHandler,
                                       IAwProcess processHelper,
                                       ILogger<HmacAutoRecoveryHandler> logger)
        {
            this.helper = helper;
            this.fetchAndSaveHmac = fetchAndSaveHmac;
            this.registryManager = registryManager;
            this.agentSettingsProvider = agentSettingsProvider;
            this.omadmEnrollmentHandler = omadmEnrollmentHandler;
            this.processHelper = processHelper;
            this.logger = logger;
        }

        /// <summary>
        /// This overload makes a single attempt, with no retry or timeout.
        /// </summary>
        public Task<bool> HmacAutoRecoveryAsync()
        {
            return HmacAutoRecoveryCoreAsync();
        }

        public async Task<bool> HmacAutoRecoveryAsync(int waitToRecoverHmacInSeconds)
        {
            int delayToAttemptInSeconds = 10;
            bool hmacRetreived = false;
            // The deadline covers the whole loop: with 30 seconds, attempts start at about 0, 10
            // and 20 seconds, and the delay that is cut off at 30 ends the loop with false.
            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(waitToRecoverHmacInSeconds)))
            {
                try
                {
                    while (!cts.IsCancellationRequested)
                    {
                        // The attempt itself is not given the token, so an attempt already running
                        // finishes even if it passes the deadline.
                        hmacRetreived = await HmacAutoRecoveryCoreAsync().ConfigureAwait(false);
                        if (hmacRetreived){
                            logger.LogInformation("Hmac auto recovery succeeded.");
                            return true;
                        }

                        logger.LogError("Hmac auto recovery failed, waiting for {DelayInSeconds} seconds for the next attempt.", delayToAttemptInSeconds);
                        // Cancellation shows up here as a TaskCanceledException, which is caught
                        // below and leaves hmacRetreived false.
                        await Task.Delay(TimeSpan.FromSeconds(delayToAttemptInSeconds), cts.Token).ConfigureAwait(false);
                    }
                }
                catch (TaskCanceledException ex)
                {
                    logger.LogWarning(ex, "Hmac auto recovery task was cancelled after waiting for {WaitToRecoverHmacInSeconds} seconds.", waitToRecoverHmacInSeconds);
                }
            }

            logger.LogInformation("Hmac auto recovery {Result}.", hmacRetreived);
            return hmacRetreived;
        }

        private async Task<bool> HmacAutoRecoveryCoreAsync()
        {
            await lockObject.WaitAsync().ConfigureAwait(false);
            try
            {
                // The database recovery token is tried first, and success skips the registry path
                // entirely.
                if (await fetchAndSaveHmac.GetHmacFromRecoveryTokenInDbAsync(nameof(HmacAutoRecoveryHandler), false).ConfigureAwait(false)){
                    StartCommandProcessor();
                    return true;
                }

                string enrollmentGuid = omadmEnrollmentHandler.GetEnrollmentGuid();
                if (!string.IsNullOrEmpty(enrollmentGuid))
                {
                    // This per-enrollment key holds a BodyText value whose JSON carries a token
                    // property.
                    string webCompletionPageSubKeyPath = "SOFTWARE\\Microsoft\\Enrollments\\" + enrollmentGuid + "\\CustomEnrollmentCompletePage";
                    // On a 64-bit OS the 64-bit view is used, so a 32-bit process reads the native
                    // hive rather than the redirected one.
                    using (RegistryKey registryView = GetRegistryView())
                    using (RegistryKey webCompletionSubKey = registryManager.OpenSubKey(registryView, webCompletionPageSubKeyPath, true))
                    {
                        // The key is opened writable because RetrieveHmacTokenAsync deletes
                        // BodyText from it, and a missing key or empty BodyText falls through to
                        // false.
                        if (webCompletionSubKey != null)
                        {
                            string bodyText = registryManager.GetValue(webCompletionSubKey, "BodyText")?.ToString();
                            if (!string.IsNullOrEmpty(bodyText))
                            {
                                dynamic bodyJObjectText = JsonConvert.DeserializeObject(bodyText);
                                // A JSON object without a token gives null, which
                                // RetrieveHmacTokenAsync rejects, and malformed JSON throws and is
                                // caught below as a failed attempt.
                                string token = bodyJObjectText?.token;
                                return await RetrieveHmacTokenAsync(token, webCompletionSubKey).ConfigureAwait(false);
                            }
                        }
                    }
                }
                else
                {
                    logger.LogDebug("Couldn't find the Enrollment Guid for the current session");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while Auto Recovering Hmac from Server");
            }
            finally
            {
                // The semaphore is released on every path, exceptions included, so later attempts
                // are not blocked.
                lockObject.Release();
            }

            return false;
        }

        private RegistryKey GetRegistryView()
        {
            return registryManager.OpenBaseKey(RegistryHive.LocalMachine,
                                               Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        private async Task<bool> RetrieveHmacTokenAsync(string token, RegistryKey subKey)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                return false;
            }

            var response = await fetchAndSaveHmac.GetHmacAsync( string.Empty,
                                                                string.Empty,
                                                                token,
                                                                HmacRetrievalMethod.OtaFromHmacAutoRecovery,
                                                                HmacRetrievalMethod.OtaFromHmacAutoRecovery.ToString()).ConfigureAwait(false);
            if (!response)
            {
                logger.LogError("Failed to recover Hmac during hmac auto recovery");
                return false;
            }

            // Cleanup runs only after a successful fetch, so a failed fetch leaves BodyText and
            // the setting in place for the next attempt.
            registryManager.DeleteValue(subKey, "BodyText", false);
            await agentSettingsProvider.DeleteAgentSettingAsync("silentenrollment." + "recoverytoken").ConfigureAwait(false);
            // The result stays true even if the command processor fails to start, because that
            // failure is only logged.
            StartCommandProcessor();
            return true;
        }

        private void StartCommandProcessor()
        {
            // Starts the path supplied by IHelper without a window and without the shell.
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                FileName = helper.GetCommandProcesserPath()
            };

            if (processHelper.Start(processStartInfo)){
                logger.LogDebug("Command Processor successfully started.");
                return;
            }

            logger.LogError("Error occurred while starting Command Processor.");
        }
    }
}
