/*
 * Contract for asynchronously handling a Win32 agent event, given its Win32AgentContext.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;

namespace EvviNo.WUA.DorriVel.PostDeviceReassignment;

public interface IPostDeviceReassignmentActions
{
    Task OnWin32AgentEventAsync(Win32AgentContext context);
}
