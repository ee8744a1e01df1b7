using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace EvviNo.WUA.DorriVel.Telemetry.Interfaces;

/// <summary>
/// Telemetry Credentials IPC Handler interface
/// </summary>
public interface ITelemetryCredentialsIpcHandler
{
    /// <summary>
    /// Reads Telemetry Credentials and returns a IPC response
    /// </summary>
    /// <returns>IPC response</returns>
    Task<IpcResponse> GetIpcResponseAsync(string packageId, bool updateLocalRefreshToken = false);
}
