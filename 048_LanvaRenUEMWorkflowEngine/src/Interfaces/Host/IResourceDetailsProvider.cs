/*
 * Declares queries keyed by resource tag: override support, resource details, override type and
 * action type.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.WorkflowEngine.Entity.Device;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces.Host
{
    public interface IResourceDetailsProvider
    {
        Task<bool> IsWorkflowOverrideSupportedAsync(string resourceTag);

        /// <summary>
        /// Takes an extra parameter string alongside the resource tag.
        /// </summary>
        Task<ResourceDetails> GetResourceDetailsAsync(string resourceTag, string parameter);

        /// <summary>
        /// Synchronous, unlike the two async queries, so callers need not await it.
        /// </summary>
        OverrideType GetOverrideType(string resourceTag);

        string GetActionType(string resourceTag);
    }
}
