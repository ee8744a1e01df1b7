using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    /// <summary>
    /// Represents the interface required to get the different user attribute from GinaLogon dll.
    /// </summary>
    public interface IFetchUserAttributeHelper
    {
        /// <summary>
        /// Gets the required user attribute from the logged in user from GinaLogon dll.
        /// </summary>
        /// <param name="userAttribute">
        /// The user attribute.
        /// </param>
        /// <returns>The UserAttributeResponse from GinaLogon dll.</returns>
        Task<IpcResponse> GetUserAttributeIpcResponseAsync(string userAttribute);
    }
}
