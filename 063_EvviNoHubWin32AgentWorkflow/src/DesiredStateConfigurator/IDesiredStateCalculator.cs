using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Desire state calculator to calculate desired state based on entitled and current installed profiles.
    /// </summary>
    public interface IDesiredStateCalculator
    {
        /// <summary>
        /// Calculate desired state for entitled and installed profiles.
        /// </summary>
        /// <param name="entitled">The entitled.</param>
        /// <param name="currentState">State of the current.</param>
        /// <returns>List of profiles which should be installed and which profiles can removed.</returns>
        DesiredState CalculateDesiredState(IEnumerable<WorkflowResource> entitled, IEnumerable<WorkflowResource> currentState);
    }
}
