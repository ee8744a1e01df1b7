/*
 * A reassignment pre-check that passes only when the IPC user process can be started and the
 * internet is reachable. It tests the two in that order and stops at the first one that fails. Any
 * exception, including cancellation, is logged and ends as a failed result instead of propagating.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PreChecks
{
    internal class CheckIpcAndInternetAvailibilityCheck : IPreReassignmentCheck
    {
        private readonly IIpcHelper ipcHelper;
        private readonly INetworkHelper networkHelper;
        private readonly ILogger<CheckIpcAndInternetAvailibilityCheck> logger;

        public CheckIpcAndInternetAvailibilityCheck(IIpcHelper ipcHelper, INetworkHelper networkHelper, ILogger<CheckIpcAndInternetAvailibilityCheck> logger)
        {
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));
            Enforce.NotNull(networkHelper, nameof(networkHelper));
            Enforce.NotNull(logger, nameof(logger));

            this.ipcHelper = ipcHelper;
            this.networkHelper = networkHelper;
            this.logger = logger;
        }

        /// <summary>
        /// The context parameter is not read. Only the token and the two helpers decide the
        /// outcome.
        /// </summary>
        public async Task<ReassignmentResult> RunAsync(ReassignmentContext context, CancellationToken token)
        {
            // One result object is shared by every exit path. IsSuccess is set only on the path
            // where every step passes, so each early return and the exception path hand back the
            // object unchanged.
            var ipcAndInternetConnectivityResult = new ReassignmentResult();

            try
            {
                // If cancellation is requested, this throws OperationCanceledException, which the
                // catch below turns into an unsuccessful result.
                token.ThrowIfCancellationRequested();

                logger.LogDebug("Executing {StagingUserChecks}", nameof(CheckIpcAndInternetAvailibilityCheck));

                // The IPC process is started or checked first. When that fails, network
                // connectivity is never checked.
                if (!await ipcHelper.CheckAndStartIpcAsync().ConfigureAwait(false))
                {
                    logger.LogWarning("Returning from {CheckIpcAndInternetAvailibilityCheck}. IPC User Process could not start.", nameof(CheckIpcAndInternetAvailibilityCheck));
                    return ipcAndInternetConnectivityResult;
                }

                if (!networkHelper.IsInternetConnectivityAvailable())
                {
                    logger.LogWarning("Returning from {CheckIpcAndInternetAvailibilityCheck}. Pre check failed as there is no network connection", nameof(CheckIpcAndInternetAvailibilityCheck));
                    return ipcAndInternetConnectivityResult;
                }

                // Both conditions held, so this is the only place the check reports success.
                ipcAndInternetConnectivityResult.IsSuccess = true;
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including a cancelled token, is logged here and the
                // result goes back with IsSuccess unset.
                logger.LogError(ex, "Failed to evaluate {CheckIpcAndInternetAvailibilityCheck} check.", nameof(CheckIpcAndInternetAvailibilityCheck));
            }

            return ipcAndInternetConnectivityResult;
        }
    }
}
