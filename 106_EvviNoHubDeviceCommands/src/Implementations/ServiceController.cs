using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using EvviNo.Hub.DeviceCommands.Interfaces;

namespace EvviNo.Hub.DeviceCommands.Implementations
{
    /// <summary>
    /// Default implementation of <see cref="IServiceController"/> that wraps the standard <see cref="System.ServiceProcess.ServiceController"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ServiceController : IServiceController
    {
        /// <summary>
        /// Gets the status of the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>The status of the service.</returns>
        public ServiceControllerStatus GetStatus(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Refresh();
            return ctrl.Status;
        }

        /// <summary>
        /// Determines whether the specified service can be stopped.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>True if the service can be stopped; otherwise, false.</returns>
        public bool CanStop(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Refresh();
            return ctrl.CanStop;
        }

        /// <summary>
        /// Determines whether the specified service can be paused and continued.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>True if the service can be paused and continued; otherwise, false.</returns>
        public bool CanPauseAndContinue(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Refresh();
            return ctrl.CanPauseAndContinue;
        }

        /// <summary>
        /// Starts the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        public void Start(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Start();
        }

        /// <summary>
        /// Stops the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        public void Stop(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Stop();
        }

        /// <summary>
        /// Pauses the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        public void Pause(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Pause();
        }

        /// <summary>
        /// Resumes the specified service.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        public void Resume(string serviceName)
        {
            using var ctrl = new System.ServiceProcess.ServiceController(serviceName);
            ctrl.Continue();
        }

        /// <summary>
        /// Waits for the specified service to reach the desired status within the specified timeout or until the operation is cancelled.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <param name="desiredStatus">The desired status to wait for.</param>
        /// <param name="timeout">The maximum time to wait for the desired status.</param>
        /// <param name="cancellationToken">The cancellation token to observe while waiting.</param>
        public async Task WaitForStatusAsync(
            string serviceName,
            ServiceControllerStatus desiredStatus,
            TimeSpan timeout,
            CancellationToken cancellationToken)
        {
            using var sc = new System.ServiceProcess.ServiceController(serviceName);
            var endTime = DateTime.Now + timeout;

            while (true)
            {
                sc.Refresh();
                if (sc.Status == desiredStatus)
                {
                    break;
                }

                cancellationToken.ThrowIfCancellationRequested();

                if (DateTime.Now > endTime)
                {
                    throw new System.ServiceProcess.TimeoutException($"Service '{serviceName}' did not reach status '{desiredStatus}' within {timeout.TotalSeconds} seconds.");
                }

                await Task.Delay(500, cancellationToken);
            }
        }
    }
}
