using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Sends requests to the agent's named pipe servers.
    /// </summary>
    public interface IIpcHelperLite
    {
        /// <summary>
        /// Sends <paramref name="request"/> on the named pipe and returns the server's response.
        /// </summary>
        /// <typeparam name="T_ResponseType">Type of the response of the IPC call.</typeparam>
        Task<T_ResponseType> SendIpcMessageAsync<T_ResponseType>(string pipeName, object request, CancellationToken cancellation, int connectTimeout = 20000, bool logResponse = true);
    }
}
