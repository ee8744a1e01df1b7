/*
 * Contract for handling a deferral status received from a deployment query's execution for an
 * application.
 */
using EvviNo.Hub.HubApi.Apps;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{
    public interface IApplicationDeferredEventHandler
    {
        Task HandleDeploymentQueryExecDeferralStatusAsync(DeploymentQueryExecDeferralStatus deploymentQueryExecDeferralStatus);
    }
}
