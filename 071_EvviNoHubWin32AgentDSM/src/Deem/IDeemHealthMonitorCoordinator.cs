/*
 * Declares starting a health monitor synchronously with a bool result, and stopping it
 * asynchronously.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.Deem
{
    public interface IDeemHealthMonitorCoordinator
    {
        bool EnsureMonitorStarted();
        Task StopMonitorAsync();
    }
}
