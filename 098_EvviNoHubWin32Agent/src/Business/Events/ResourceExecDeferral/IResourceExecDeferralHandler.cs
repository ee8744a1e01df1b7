using VELVEREN.Win32.Utilities.Notification;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;

namespace EvviNo.Hub.Win32Agent.Business.Events.ResourceExecDeferral
{
    public interface IResourceExecDeferralHandler
    {
        Task<bool> HandleAppExecDeferralAsync(ApplicationData applicationData, DeploymentOperation deploymentOperation);

        Task<bool> HandleAppExecDeferralAsync(ApplicationData applicationData);

        Task HandleExecDeferralNotificationResponse(string messageId, string nameMask, AppDeferralNotificationResponse notificationResponse);

        Task<bool> HandleUpdateExecDeferralAsync(TargetedSystemUpdateData updateData);
    }
}
