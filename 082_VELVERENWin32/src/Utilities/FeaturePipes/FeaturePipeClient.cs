#nullable enable

using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json;
using VELVEREN.Win32.Utilities.FeaturePipes.Interfaces;

using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.FeaturePipes
{
    /// <summary>
    /// Class for feature pipe client
    /// </summary>
    public class FeaturePipeClient : IFeaturePipeClient
    {
        private readonly IIpcHelperLite ipcHelperLite;

        /// <summary>
        /// FeaturePipeClient constructor
        /// </summary>
        /// <param name="ipcHelperLite"></param>
        public FeaturePipeClient(IIpcHelperLite ipcHelperLite)
        {
            this.ipcHelperLite = ipcHelperLite;
        }

        /// <summary>
        /// Connects to the <paramref name="pipeName"/> pipe and gets the response from the server.
        /// </summary>
        /// <param name="pipeName">name of the pipe to connect</param>
        /// <param name="message">the message to send to the server</param>
        /// <param name="connectTimeout">connection timeout for the pipe</param>
        /// <param name="cancellation">to cancel the connect process</param>
        /// <returns>response in <see cref="JsonMessage"/> format</returns>
        public Task<JsonMessage> ConnectAndGetResponseAsync(string pipeName, JsonMessage message, int connectTimeout, CancellationToken cancellation)
            => ipcHelperLite.SendIpcMessageAsync<JsonMessage>(pipeName, message, cancellation, connectTimeout, true);

    }
}
