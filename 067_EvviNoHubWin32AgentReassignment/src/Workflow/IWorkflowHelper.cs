using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment.Workflow
{
    public interface IWorkflowHelper
    {
        Task RefreshWorkflowStatusAsync();
    }
}
