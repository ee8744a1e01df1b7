/*
 * Declares a lookup contract that returns the IResourceActionExecutor matching a resource type and
 * an action-type string.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory
{
    public interface IResolveActionExecutor
    {
        IResourceActionExecutor GetResourceActionExecutor(ResourceType resourceType, string actionType);
    }
}
