/*
 * Contract for a handler that executes one queued device command and reports an ExecutionResult.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface ICommandHandler
    {
        Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails);
    }
}
