/*
 * Gets a boolean acceptance answer for the EULA given by id and content; cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IGetEulaAcceptance
    {
        Task<bool> GetAcceptanceAsync(int eulaId, string eulaContent, CancellationToken token);
    }
}
