/*
 * Declares the asynchronous operations for a third-party remote management service: registering,
 * unregistering and processing registration, reading registration info, connecting, and checking
 * whether the service is available and installed. The registration calls take a cancellation token
 * and return an ExecutionResult. The connect call takes an optional trace correlation id that
 * defaults to null.
 */
namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement
{
    using VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IThirdPartyRemoteManagementHelper
    {
        Task<ExecutionResult> RegisterThirdPartyRemoteManagementAsync(CancellationToken cancellation);

        Task<IpcResponse> GetAssistRegistrationInfoAsync();

        Task<JsonMessage> ConnectToThirdPartyRemoteManagementAsync(string traceCorrelationId = null);

        Task<ExecutionResult> UnRegisterThirdPartyRemoteManagementAsync(CancellationToken cancellation);

        Task<bool> IsThirdPartyRemoteManagementServiceAvailableAsync(bool isConsoleReportingNeeded, CancellationToken cancellation);

        Task<bool> IsThirdPartyRemoteManagementInstalledAsync();

        Task<ExecutionResult> ProcessRegistrationAsync(CancellationToken cancellation);
    }
}
