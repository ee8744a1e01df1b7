/*
 * Enrolls the device in MDM and polls for the resulting enrollment certificate. In a 64-bit
 * process, enrollment runs in process through IDmEnrollmentHandler. Otherwise a separate
 * enrollment executable is launched with an EnrollDM command line, and its trimmed standard output
 * is parsed as a DmEnrollmentCode. Failures on either path map to
 * CustomMDMServiceRegistrationError.
 */
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.MDMRegistration
{
    public class NativeDmEnrollmentService : INativeDmEnrollmentService
    {
        /// <summary>
        /// With 90 polls 2000 ms apart, the wait lasts at most about 180 seconds before giving up.
        /// </summary>
        private const int CertificatePollRetryCount = 90;
        private const int CertificatePollDelayMs = 2000;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IHelper helper;
        private readonly IProcessWrapper processWrapper;
        private readonly ILogger<NativeDmEnrollmentService> logger;

        public NativeDmEnrollmentService(IDmEnrollmentHandler dmEnrollmentHandler,
                                         IHelper helper,
                                         IProcessWrapper processWrapper,
                                         ILogger<NativeDmEnrollmentService> logger)
        {
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.helper = helper;
            this.processWrapper = processWrapper;
            this.logger = logger;
        }

        public DmEnrollmentCode EnrollNativeClient(string upn, string sessionId, string serverUrl)
        {
            if (helper.Is64BitProcess())
            {
                DmEnrollmentCode registrationResult;
                try
                {
                    registrationResult = dmEnrollmentHandler.RegisterDeviceWithManagement(upn, serverUrl, sessionId);
                }
                catch (Exception ex)
                {
                    // The exception is reported to both the event log and the logger and turned
                    // into an error code, so callers get a code and never see it thrown.
                    EventLogger.LogError(ex.Message + " " + ex.StackTrace);
                    logger.LogError(ex, "Native Client Enrollment Failed");
                    registrationResult = DmEnrollmentCode.CustomMDMServiceRegistrationError;
                }
                return registrationResult;
            }

            // The session id goes through Protect() before it is placed on the command line,
            // followed by serverUrl and upn, all separated by spaces.
            ProcessStartInformation processStartInfo = new ProcessStartInformation(helper.NativeEnrollmentExecutablePath,
                                                                                   string.Empty,
                                                                                   "EnrollDM " + sessionId.Protect() + " " + serverUrl + " " + upn,
                                                                                   false,
                                                                                   false,
                                                                                   true,
                                                                                   false,
                                                                                   false,
                                                                                   System.Diagnostics.ProcessWindowStyle.Hidden,
                                                                                   1200000,
                                                                                   string.Empty);
            // A missing process result or missing output reads as null and is handled below as an
            // empty response.
            string strEnrollmentOutput = processWrapper.StartProcess(processStartInfo)?.StandardOutput?.Trim();
            logger.LogInformation("Response from the Enrollment process : {EnrollmentOutput} ", strEnrollmentOutput);
            if (string.IsNullOrEmpty(strEnrollmentOutput))
            {
                logger.LogError("Empty Response from Enrollment process");
                return DmEnrollmentCode.CustomMDMServiceRegistrationError;
            }
            // Enum.TryParse accepts a member name (case-sensitive) or a numeric value, and
            // anything else becomes the generic registration error.
            if (!Enum.TryParse(strEnrollmentOutput, out DmEnrollmentCode dmEnrollmentCode))
            {
                return DmEnrollmentCode.CustomMDMServiceRegistrationError;
            }
            return dmEnrollmentCode;
        }

        public Task<bool> WaitForEnrollmentCertificateAsync(CancellationToken cancellationToken = default)
        {
            return WaitForEnrollmentCertificateAsync(CertificatePollRetryCount, CertificatePollDelayMs, cancellationToken);
        }

        // Simple poll: delay first, then check.
        internal async Task<bool> WaitForEnrollmentCertificateAsync(int retryCount, int delayMs, CancellationToken cancellationToken = default)
        {
            // The attempt number in the log starts at zero, and a retryCount of 0 skips the loop
            // and returns false without checking.
            for (int attempt = 0; attempt < retryCount; attempt++)
            {
                // Cancellation throws out of this Delay rather than returning false.
                await Task.Delay(delayMs, cancellationToken).ConfigureAwait(false);

                logger.LogDebug("Checking for enrollment Certificate. Attempt - {Attempt}", attempt);
                // Any non-empty certificate subject counts as found.
                if (!string.IsNullOrEmpty(dmEnrollmentHandler.GetEnrollmentCertificateSubject()))
                {
                    logger.LogInformation("Enrollment Certificate found.");
                    return true;
                }
            }

            logger.LogWarning("Enrollment certificate not found after {RetryCount} attempts.", retryCount);
            return false;
        }
    }
}
