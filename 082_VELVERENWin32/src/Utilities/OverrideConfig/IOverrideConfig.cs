/*
 * Adds name-based value deletion and an awaitable pause to the shared object map.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.OverrideConfig
{
    public interface IOverrideConfig:IObjectMap
    {
        void DeleteValue(string name);
        Task PauseExecutionOnOverrideAsync(string name);
    }
}
