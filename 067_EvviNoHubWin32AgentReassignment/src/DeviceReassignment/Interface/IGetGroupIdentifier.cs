/*
 * Fetches a group identifier string, wrapped in a Result for failure.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IGetGroupIdentifier
    {
        Task<Result<string>> FetchAsync();
    }
}
