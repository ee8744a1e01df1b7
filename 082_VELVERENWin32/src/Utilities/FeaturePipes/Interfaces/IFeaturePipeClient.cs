/*
 * Named-pipe request and response: one async call takes a pipe name, a JsonMessage, a connect
 * timeout and a cancellation token, and returns the reply as a JsonMessage.
 */
using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.FeaturePipes.Interfaces
{
    public interface IFeaturePipeClient
    {
        Task<JsonMessage> ConnectAndGetResponseAsync(string pipeName, JsonMessage message, int connectTimeout, CancellationToken cancellation);
    }
}
