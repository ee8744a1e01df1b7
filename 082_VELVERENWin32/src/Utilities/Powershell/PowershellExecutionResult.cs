using System.Collections.ObjectModel;
using System.Management.Automation;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace VELVEREN.Win32.Utilities.Powershell
{
    /// <summary>
    /// Outcome of an in-process PowerShell run: its status and the objects the pipeline returned.
    /// </summary>
    public class PowershellExecutionResult
    {
        public ExecutionStatus ExecutionStatus { get; set; }

        public Collection<PSObject> PsObjects { get; set; } = new Collection<PSObject>();
    }
}
