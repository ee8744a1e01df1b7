/*
 * Asynchronously supplies the DeviceContext for the current execution.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IDeviceContextProvider
    {
        Task<DeviceContext> GetCurrentExecutionContextAsync();
    }
}
