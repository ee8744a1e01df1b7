namespace VELVEREN.Win32.Utilities.AppDeferralManagement
{
    using System;
    using VELVEREN.Win32.Utilities;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;

    /// <summary>
    /// Defines Methods to manage Operation Deferral Notifications on windows OS.
    /// </summary>
    public interface IManageAppDeferralNotifications
    {
        /// <summary>
        /// Notifies the user to close app IFF the app is running and the app is retry-able.
        /// </summary>
        /// <param name="appName">The localized display name of app.</param>
        /// <param name="operationId">The operation id.</param>
        /// <param name="remainingDeferrals">The retry count associated with the operation.</param>
        /// <param name="deadline">The deadline by which operation must complete.</param>
        /// <param name="customTxt">Custom message for header and body in alert</param>
        /// <remarks>
        ///   <para>Installer will restart the app to apply updates.</para>
        /// </remarks>
        System.Threading.Tasks.Task<ResultErrorCode> AlertAppDeferralNotificationAsync(
            string appName,
            string operationId,
            uint remainingDeferrals,
            DateTime deadline,
            (string header, string message) customTxt);
    }
}
