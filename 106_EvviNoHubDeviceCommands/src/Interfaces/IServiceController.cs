/*
 * Abstraction over Windows service control keyed by service name, offering status queries, checks
 * of whether a service can stop or pause and continue, start, stop, pause and resume calls, and an
 * asynchronous wait for a desired ServiceControllerStatus bounded by a timeout and a cancellation
 * token.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceCommands.Interfaces
{
    public interface IServiceController
    {
        ServiceControllerStatus GetStatus(string serviceName);
        bool CanStop(string serviceName);
        bool CanPauseAndContinue(string serviceName);
        void Start(string serviceName);
        void Stop(string serviceName);
        void Pause(string serviceName);
        void Resume(string serviceName);
        Task WaitForStatusAsync(string serviceName, ServiceControllerStatus desiredStatus, TimeSpan timeout, CancellationToken cancellationToken);

    }
}
