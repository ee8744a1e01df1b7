/*
 * Contract for overrides built from a creation request, an action type and an override type. It
 * can build the override models, or create or delete the override.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public interface IOverrideManager
    {
        /// <summary>
        /// This call builds and returns the models synchronously, unlike the two asynchronous
        /// operations below it.
        /// </summary>
        List<OverrideModel> CreateModel(OverrideCreationRequest overrideCreationRequest, string actionType, OverrideType overrideType);
        Task CreateOverrideAsync(OverrideCreationRequest overrideCreationRequest, string actionType, OverrideType overrideType);
        Task DeleteOverrideAsync(OverrideCreationRequest overrideCreationRequest, string actionType, OverrideType overrideType);
    }
}
