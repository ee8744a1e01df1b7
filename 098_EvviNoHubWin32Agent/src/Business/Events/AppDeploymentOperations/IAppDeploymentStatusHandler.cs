/*
 * Declares one awaitable step that processes an application's installation status together with
 * its data, with an optional deployment operation that defaults to null.
 */
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Entity;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations
{
    public interface IAppDeploymentStatusHandler
    {
        Task ProcessInstallationStatusAsync(ApplicationInstallationStatus applicationInstallationStatus, ApplicationData applicationData, DeploymentOperation deploymentOperation = null);
    }
}
