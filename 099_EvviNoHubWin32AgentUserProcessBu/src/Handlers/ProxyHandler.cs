using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.ProxyHelper;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Represents the proxy handler task
    /// </summary>
    public class ProxyHandler : IIpcHandlerAsync
    {
        /// <summary>
        /// Represents the instance of proxy helper
        /// </summary>
        private readonly IProxyHelper proxyHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyHandler"/> class.
        /// </summary>
        /// <param name="proxyHelper">Represents the instance of the proxy helper</param>
        public ProxyHandler(IProxyHelper proxyHelper)
        {
            this.proxyHelper = proxyHelper;
        }

        /// <summary>
        /// Process the request to retrieve the system proxy configuration
        /// </summary>
        /// <param name="ipcEntity">Represents the request object</param>
        /// <returns>Represents the response</returns>
        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            var proxy = await this.proxyHelper.GetInetProxyAsync(new Uri(ipcEntity.RequestObject.ToString())).ConfigureAwait(false);
            return new IpcResponse
            {
                Response = proxy
            };
        }
    }
}
