using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    public interface ILogHelper
    {
        Task<LogExecutionResult> PushLogsAsync(string payload);
    }
}
