/*
 * Responds to an HMAC recovery hub message by trying sources in a fixed order until one restores
 * the HMAC. It first clears the rejected HMAC, then tries the recovery token in the DB, then the
 * OTA from the enrollment certificate, then the registry token. If all of these fail, it starts
 * recovery through the helper and waits on the registry token again. A static semaphore taken
 * without waiting lets only one chain run at a time, and overlapping requests get false at once.
 * Only the DB and certificate routes start the command processor. Any exception ends the chain
 * with a logged false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hmac;
using VELVEREN.Win32.Utilities.MDMRegistration;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.Common;

namespace EvviNo.Hub.Win32Agent.Business.Events.Hmac
{
    public class HmacRecoveryMessageHandler : IHubMessageHandler
    {
        /// <summary>
        /// The class name, passed to the helper calls as the location recorded for each recovery
        /// attempt.
        /// </summary>
        private const string RecoveryLocation = nameof(HmacRecoveryMessageHandler);

        /// <summary>
        /// Static, so the one-at-a-time rule covers every instance of the handler, not just one.
        /// </summary>
        private static readonly SemaphoreSlim RecoveryLock = new SemaphoreSlim(1, 1);

        private readonly IFetchAndSaveHmac hmacHelper;

        private readonly IHmacAutoRecoveryHandler hmacAutoRecoveryHandler;

        private readonly IDmEnrollmentHandler dmEnrollmentHandler;

        private readonly IHelper helper;

        private readonly ILogger<HmacRecoveryMessageHandler> logger;

        public HmacRecoveryMessageHandler(
            IFetchAndSaveHmac hmacHelper,
            IHmacAutoRecoveryHandler hmacAutoRecoveryHandler,
            IDmEnrollmentHandler dmEnrollmentHandler,
            IHelper helper,
            ILogger<HmacRecoveryMessageHandler> logger)
        {
            this.hmacHelper = hmacHelper;
            this.hmacAutoRecoveryHandler = hmacAutoRecoveryHandler;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.helper = helper;
            this.logger = logger;
        }

        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            logger.LogInformation("Received HMAC recovery broadcast; running recovery chain.");

            var recovered = await RecoverAsync().ConfigureAwait(false);
            logger.LogInformation("HMAC auto-recovery chain finished. Recovered: {Recovered}", recovered);
        }

        internal async Task<bool> RecoverAsync()
        {
            // A zero timeout makes this return at once. This early return sits before the try, so
            // the finally never releases a lock this call did not acquire.
            if (!await RecoveryLock.WaitAsync(0).ConfigureAwait(false))
            {
                logger.LogInformation("HMAC auto-recovery already in progress; skipping duplicate request.");
                return false;
            }

            try
            {
                logger.LogDebug(
                    "Starting HMAC recovery chain (clear rejected HMAC → DB → cert OTA → registry → initiate → auto recovery).");

                // A failure to clear the rejected HMAC is logged and the chain goes on to the next
                // source.
                try
                {
                    await hmacHelper.ClearRejectedHmacAsync().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Failed to remove rejected HMAC before HMAC recovery chain.");
                }

                if (await hmacHelper.GetHmacFromRecoveryTokenInDbAsync(RecoveryLocation).ConfigureAwait(false))
                {
                    logger.LogInformation("HMAC recovered from recovery token in DB.");
                    StartCommandProcessor();
                    return true;
                }

                if (await TryRecoverFromEnrollmentCertificateAsync().ConfigureAwait(false))
                {
                    logger.LogInformation("HMAC recovered from enrollment certificate OTA.");
                    StartCommandProcessor();
                    return true;
                }

                // First check of the registry token, made without the wait argument, before any
                // recovery has been started.
                if (await hmacAutoRecoveryHandler.HmacAutoRecoveryAsync().ConfigureAwait(false))
                {
                    logger.LogInformation("HMAC recovered from OMADM registry token.");
                    return true;
                }

                // Both outcomes only choose the log message; either way the chain moves on to the
                // longer registry wait below.
                if (await hmacHelper.InitiateHmacAutoRecoveryAsync().ConfigureAwait(false))
                {
                    logger.LogWarning(
                        "HMAC still present after rejected-key clear; waiting for OMADM registry token anyway.");
                }
                else
                {
                    logger.LogInformation(
                        "Server HMAC auto-recovery initiated; waiting for OMADM registry token.");
                }

                // The result of this second registry check, made with argument 300, is the final
                // answer of the chain.
                var recoveredFromAutoRecoveryTask = await hmacAutoRecoveryHandler.HmacAutoRecoveryAsync(300)
                    .ConfigureAwait(false);
                logger.LogInformation(
                    "HMAC auto-recovery registry wait completed. Recovered: {Recovered}",
                    recoveredFromAutoRecoveryTask);

                return recoveredFromAutoRecoveryTask;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "HMAC auto-recovery chain failed.");
                return false;
            }
            finally
            {
                // Reached only after a successful WaitAsync, so every acquire is paired with
                // exactly one release.
                RecoveryLock.Release();
            }
        }

        /// <summary>
        /// Returns false if the certificate subject or its OTA is blank, or if anything throws.
        /// Otherwise it passes the OTA to the HMAC helper, with empty strings for the first two
        /// arguments and the EnrollmentCert retrieval method.
        /// </summary>
        private async Task<bool> TryRecoverFromEnrollmentCertificateAsync()
        {
            try
            {
                var enrollmentCertificateSubject = dmEnrollmentHandler.GetEnrollmentCertificateSubject();
                if (string.IsNullOrWhiteSpace(enrollmentCertificateSubject))
                {
                    logger.LogInformation("Enrollment certificate subject is empty; skipping cert OTA recovery.");
                    return false;
                }

                var otaFromCertificate = dmEnrollmentHandler.GetOTA(enrollmentCertificateSubject);
                if (string.IsNullOrWhiteSpace(otaFromCertificate))
                {
                    logger.LogInformation("Enrollment certificate OTA is empty; skipping cert OTA recovery.");
                    return false;
                }

                return await hmacHelper.GetHmacAsync(
                        string.Empty,
                        string.Empty,
                        otaFromCertificate,
                        HmacRetrievalMethod.EnrollmentCert,
                        RecoveryLocation)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to recover HMAC from enrollment certificate OTA.");
                return false;
            }
        }

        /// <summary>
        /// Errors are logged and swallowed, so a failed start still leaves RecoverAsync reporting
        /// success.
        /// </summary>
        private void StartCommandProcessor()
        {
            try
            {
                var commandProcessorPath = helper.GetCommandProcesserPath();
                helper.StartProcessHidden(commandProcessorPath);
                logger.LogDebug("Command Processor start requested after HMAC recovery.");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to start Command Processor after HMAC recovery.");
            }
        }
    }
}
