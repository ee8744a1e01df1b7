/*
 * Performs one IPC round trip for the attribute fetchers: the given argument is packed as the only
 * custom-object detail, the request is passed to the IPC helper, and the helper's response is
 * returned unchanged.
 */
using
System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    /// <inheritdoc />
    public class FetchUserAttributeHelper : IFetchUserAttributeHelper
    {
        private readonly IIpcHelper ipcHelper;

        public FetchUserAttributeHelper(IIpcHelper ipcHelper)
        {
            this.ipcHelper = ipcHelper;
        }

        /// <inheritdoc />
        public async Task<IpcResponse> GetUserAttributeIpcResponseAsync(string userAttribute)
        {
            // The IPC types are combined as flags, so one request carries all four targets at
            // once.
            return await this.ipcHelper.DelegateToIpcAsync(
                        new IpcEntity
                        {
                            IpcTypes = IpcTypes.BackendService |
                                       IpcTypes.SystemContext |
                                       IpcTypes.PublishedApi |
                                       IpcTypes.TrayAgent,
                            RequestObject = new IpcCustomObject { CustomObjectDetails = new[] { userAttribute } }
                        })
                    .ConfigureAwait(false);
        }
    }
}
