using Core.Provider;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Provides definitions of current workflows from Hub cache
    /// </summary>
    public class WorkflowMetadataStateProvider : IMetadataProvider
    {
        private readonly IWorkflowProvider provider;

        public WorkflowMetadataStateProvider(IWorkflowProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Provides a definition of current workflows from Hub cache
        /// </summary>
        /// <param name="settings">Hub device settings</param>
        /// <returns>definition of current workflows from Hub cache</returns>
        public async Task<Result<Resources>> ProvideAsync(DeviceSettings settings)
        {
            var currentState = (await provider.GetAllAsync()).Select(p => new WorkflowResource { ResourceId = Guid.Parse(p.Uuid), Version = p.Version });
            return Result.Ok(new Resources { Workflows = currentState });
        }
    }
}
