using System;
using System.Threading;
using System.Threading.Tasks;

using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Mdm
{
    /// <summary>
    /// Exposes methods for sending MDM notifications
    /// </summary>
    public static class MdmNotifications
    {
        #region Methods

        /// <summary>
        /// Sends an MDM notification with predefined state information
        /// </summary>
        /// <param name="mdmAccount">The MDM alert account</param>
        /// <param name="alertType">The type of alert</param>
        /// <param name="alertSource">The source of the alert</param>
        /// <param name="alertData">The data for the alert</param>
        /// <param name="status">The status of the alert</param>
        public static async Task<bool> SendMdmNotificationAsync(string mdmAccount,
                                                                string alertType,
                                                                string alertSource,
                                                                string alertData,
                                                                uint status)
        {
            return await SendMdmNotificationAsync(mdmAccount,
                                                  alertType,
                                                  alertSource,
                                                  alertData,
                                                  status,
                                                  CancellationToken.None).SuppressContextFlow();
        }

        /// <summary>
        /// Sends an MDM notification with predefined state information
        /// </summary>
        /// <param name="mdmAccount">The MDM alert account</param>
        /// <param name="alertType">The type of alert</param>
        /// <param name="alertSource">The source of the alert</param>
        /// <param name="alertData">The data for the alert</param>
        /// <param name="status">The status of the alert</param>
        /// <param name="cancellationToken">The CancellationToken to use for cancelling the MDM Notification</param>
        public static async Task<bool> SendMdmNotificationAsync(string mdmAccount,
                                                                string alertType,
                                                                string alertSource,
                                                                string alertData,
                                                                uint status,
                                                                CancellationToken cancellationToken)
        {
            var sessionInfo = new OmaDmInitiationInfo();
            var info = new OmaDmAlertInfo();

            Logger.TraceSource.Information($"AccountId: {GetMaskedMdmAccountIdForLog(mdmAccount)}, AlertType: {alertType}, AlertSource: {alertSource}, AlertData: {alertData}, Status: {status}");

            info.EventType = 1224;
            info.AlertType = alertType;
            info.AlertSource = alertSource;
            info.AlertData = alertData;
            info.AlertDataFormat = 0;
            info.Mark = 5;
            info.Correlator = string.Empty;
            info.StatusCode = status;

            int hr;
            nint ptr;
            hr = OmaDmApi.OmaDmInitiateSessionEx(mdmAccount, info, out ptr);
            if (hr != 0)
            {
                Logger.TraceSource.Error($"OmaDmInitiateSessionEx failed, hr={hr}");
            }
            else
            {
                // Loop while connection is in progress, with a timeout in case failed connection state does not trigger
                int maxOrgIdResolveTimeMilliseconds = 120000;
                Logger.TraceSource.Information("Commencing initiation loop");
                using (var timeoutTokenSource = new CancellationTokenSource())
                {
                    timeoutTokenSource.CancelAfter(maxOrgIdResolveTimeMilliseconds);
                    using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutTokenSource.Token,
                                                                                          cancellationToken))
                    {
                        try
                        {
                            while (!linkedCts.IsCancellationRequested)
                            {
                                hr = OmaDmApi.OmaDmGetInitiationInfo(ptr, out sessionInfo);
                                if (hr != 0)
                                {
                                    Logger.TraceSource.Error($"OmaDmGetInitiationInfo failed, hr={hr}");
                                    break;
                                }

                                // SessionState 5 is OMADM_INITIATION_SESSION_SUCCEEDED
                                if (sessionInfo.SessionState == 5)
                                {
                                    hr = 0;
                                    break;
                                }

                                await Task.Delay(1000, linkedCts.Token).SuppressContextFlow();
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            Logger.TraceSource.Warning("TaskCanceled");
                        }
                    }
                }

                Logger.TraceSource.Information($"Initiation loop complete, SessionState: {sessionInfo.SessionState}.");
            }

            if (ptr != IntPtr.Zero)
            {
                OmaDmApi.OmaDmCloseSession(ptr);
            }

            return hr == 0 && sessionInfo.SessionState == 5;
        }
        public static string GetMaskedMdmAccountIdForLog(string mdmAccount)
        {
            if (mdmAccount is null)
            {
                return mdmAccount;
            }
            int numberOfDigits = 8;
            string maskedMdmAccountPrefix = new string('X', numberOfDigits);
            string maskedMdmAccount = maskedMdmAccountPrefix;
            // If length is longer than the mask we are applying then keep the characters after the masked prefix.
            if (mdmAccount.Length > numberOfDigits)
            {
                maskedMdmAccount = maskedMdmAccountPrefix + mdmAccount.Substring(numberOfDigits);
            }
            return maskedMdmAccount;
        }
        #endregion
    }
}
