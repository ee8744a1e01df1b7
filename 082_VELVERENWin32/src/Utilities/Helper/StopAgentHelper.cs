/*
 * Stops and restarts agent processes and the agent Windows service. StopAgentNonServicesAsync
 * kills a fixed list of processes concurrently. It then either kills the user IPC process outright
 * when forced, or asks it over IPC to shut down. The service is stopped by sending a StopService
 * IPC request while a TaskScheduler process is running, then waiting for that process to exit. A
 * restart is a stop followed by StartService. Errors are logged and reported as false rather than
 * thrown.
 */
namespace VELVEREN.Win32.Utilities.Helper
{
    using System;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Utilities.ServiceInstall;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Common;

    public class StopAgentHelper : IStopAgentHelper
    {
        /// <summary>
        /// Default wait in seconds for TaskScheduler to exit; restart also uses it.
        /// </summary>
        public const int StopAgentTimeoutSeconds = 20;
        
        private readonly IIpcHelperLite ipcHelperLite;
        private readonly IProcessHelper processHelper;
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly IServiceInstallWrapper serviceInstallWrapper;
        private readonly ILogger<StopAgentHelper> logger;

        public bool IsImageScenario { get; set; }
        
        public StopAgentHelper(
            IIpcHelperLite ipcHelperLite,
            IProcessHelper processHelper,
            IProcessCancellationProvider processCancellationProvider,
            IServiceInstallWrapper serviceInstallWrapper,
            ILogger<StopAgentHelper> logger)
        {
            this.ipcHelperLite = ipcHelperLite;
            this.processHelper = processHelper;
            this.processCancellationProvider = processCancellationProvider;
            this.serviceInstallWrapper = serviceInstallWrapper;
            this.logger = logger;
        }

        public async Task StopAgentNonServicesAsync(bool force = false)
        {
            this.logger.LogInformation("Stopping all processes (except service)");
            try
            {
                // All kills start together. WhenAll completes after every task finishes, and a
                // failure in any of them lands in the catch below.
                await Task.WhenAll(
                    this.processHelper.KillProcessAsync("NativeEnrollment"),
                    this.processHelper.KillProcessAsync("ApplicationManagerWin32"),
                    this.processHelper.KillProcessAsync("AWProcessCommands"),
                    this.processHelper.KillProcessAsync("CertificateWinForm"),
                    this.processHelper.KillProcessAsync("AWACMClient"),
                    this.processHelper.KillProcessAsync("Win32AgentIPC"),
                    this.processHelper.KillProcessAsync("RMService"),
                    this.processHelper.KillProcessAsync("TAService"),
                    this.processHelper.KillProcessAsync("MRCDesktop"),
                    this.processHelper.KillProcessAsync("TunnelAgentDesktop")).ConfigureAwait(false);
                // With force set, the user IPC process is killed directly, with no shutdown
                // message.
                if (force)
                {
                    await this.processHelper.KillProcessAsync("JalsaTro").ConfigureAwait(false);
                    return;
                }
                
                await this.StopUserIpcAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error stopping processes");
            }
        }

        public async Task<bool> RestartAgentServiceAsync()
        {
            try
            {
                this.logger.LogInformation("Restarting Windows Service.");

                // A failed stop returns false without a start. An exception during the stop is
                // logged, and the start is still attempted.
                var stop = await this.StopAgentServiceAsync(StopAgentTimeoutSeconds).ConfigureAwait(false);
                if (!stop)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Service Restart Failed.");
            }

            return this.serviceInstallWrapper.StartService("LanvarenService");
        }

        public bool StartAgentService()
        {
            try
            {
                // The service is started only when its status is Stopped; any other status returns
                // true without action.
                var serviceStatus = this.serviceInstallWrapper.GetServiceStatus("LanvarenService");
                if (serviceStatus == ServiceState.Stopped)
                {
                    this.logger.LogInformation("{processName} is already stopped.", "TaskScheduler");
                    this.logger.LogInformation("Restarting Windows Service.");
                    return this.serviceInstallWrapper.StartService("LanvarenService");
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Service Restart Failed.");
                return false;
            }

            return true;
        }

        public async Task<bool> StopAgentServiceAsync(int timeout = StopAgentTimeoutSeconds)
        {
            this.logger.LogInformation("Stop Agent Service called.");

            try
            {
                // No TaskScheduler process is taken to mean the service is not running.
                var taskSchedulerProcesses = this.processHelper.GetProcessesByName("TaskScheduler", true);

                // The service isn't running, so we can exit early
                if (taskSchedulerProcesses.Length == 0)
                {
                    this.logger.LogInformation("{processName} is already stopped.", "TaskScheduler");
                    return true;
                }

                var ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.LocalSystemRequest,
                    RequestObject = "StopService"
                };

                this.logger.LogInformation("{processName} ({processId}) is still running. Sending stop message.", "TaskScheduler", taskSchedulerProcesses[0].Id);

                // Both tasks start before either is awaited, so the exit timeout runs while the
                // IPC request is in flight.
                var sendIpcMessage = this.ipcHelperLite.SendIpcMessageAsync<IpcResponse>("d53f5389-95e0-4ebf-ab09-a0d0228d227b", ipcEntity, this.processCancellationProvider.Cancellation);
                var waitForServiceStopTask = this.processHelper.WaitForProcessExitAsync("TaskScheduler", TimeSpan.FromSeconds(timeout), true);

                // In the case where one of these throws an exception, we should execute the other just for cleanup purposes.
                await sendIpcMessage.ConfigureAwait(false);
                // The result is whether TaskScheduler exited within the timeout.
                return await waitForServiceStopTask.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Exception stopping agent.");
            }

            // Reached only after an exception.
            return false;
        }

        /// <summary>
        /// Returns true when no user IPC process runs. If TaskScheduler is absent, the user process
        /// is killed instead of messaged. Otherwise a ShutdownWindowIPC message is sent, and the
        /// method waits up to 5 seconds for the processes found at the start to exit.
        /// </summary>
        public async Task<bool> StopUserIpcAsync()
        {
            try
            {
                var userIpcProcesses = this.processHelper.GetProcessesByName("JalsaTro", true);

                // If we don't have any user IPC processes, we don't need to continue
                if (userIpcProcesses.Length == 0)
                {
                    this.logger.LogInformation("{userProcessName} is not running.", "JalsaTro");
                    return true;
                }

                this.logger.LogInformation("{userProcessName} ({processId}) running. Asking to shut down.", "JalsaTro", userIpcProcesses[0].Id);

                var ipcEntity = new IpcEntity
                {
                    IpcTypes = IpcTypes.ShutdownWindowIPC
                };

                // If our TaskScheduler service is not running, we need to kill the user process.
                if (this.processHelper.GetProcessesByName("TaskScheduler", true).Length == 0)
                {
                    // The result of the kill is the method's result.
                    this.logger.LogInformation("{processName} is not running. Killing {userProcessName}.", "TaskScheduler", "JalsaTro");
                    return await this.processHelper.KillProcessAsync("JalsaTro");
                }

                // Send a message via IPC to ensure that it shuts itself down.
                this.logger.LogInformation("{processName} is running. Asking {userProcessName} to close via message.", "TaskScheduler", "JalsaTro");
                // The wait below tracks the process list captured earlier, not a fresh lookup.
                await this.ipcHelperLite.SendIpcMessageAsync<IpcResponse>("JalsaTroProcessor", ipcEntity, this.processCancellationProvider.Cancellation).ConfigureAwait(false);

                // What we need to do here is ensure that we closed out of the user IPC processes.
                return await this.processHelper.WaitForProcessExitAsync("JalsaTro", userIpcProcesses, TimeSpan.FromSeconds(5), true).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Exception stopping: {userProcessName}.", "JalsaTro");
            }

            return false;
        }
    }
}
