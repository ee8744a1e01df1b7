/*
 * Maps a user's response to an app deferral notification onto the deferral state to apply. Restart
 * and Install both map to Install, AlreadyInstalled maps to Cancel, and every other value maps to
 * Ignore.
 */
using VELVEREN.Win32.Utilities.Notification;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppExecDeferral
{
    public static class AppDeferralNotificationResponseTypeExtensions
    {
        public static QueryExecDeferralState ToQueryExecDeferralState(this AppDeferralNotificationResponseType response)
        {
            return response switch
            {
                AppDeferralNotificationResponseType.Restart => QueryExecDeferralState.Install,
                AppDeferralNotificationResponseType.Install => QueryExecDeferralState.Install,
                AppDeferralNotificationResponseType.AlreadyInstalled => QueryExecDeferralState.Cancel,
                _ => QueryExecDeferralState.Ignore,
            };
        }
    }
}
