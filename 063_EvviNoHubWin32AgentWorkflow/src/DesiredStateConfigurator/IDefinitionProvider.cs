using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Step definition provider service to fetch step definitions from DDUI for each profile.
    /// </summary>
    public interface IDefinitionProvider
    {
        /// <summary>
        /// Provides step definitions for each profile.
        /// </summary>
        /// <param name="workflowMetadata">List of profiles which are assigned.</param>
        /// <param name="deviceSettings">The device settings.</param>
        /// <returns>List of corresponding step definitions for each profile with status.</returns>
        Task<Result<IEnumerable<WorkflowDefinition>>> ProvideAsync(IEnumerable<WorkflowResource> workflowMetadata, DeviceSettings deviceSettings);
    }
}
