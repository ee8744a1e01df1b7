/*
 * Restarts a Windows service through IServiceWrapper, treating an empty ServiceName as "not
 * installed". It stops the service only when it is not already stopped, then starts it. A failed
 * stop aborts before any start is tried, while a failed start is only logged. RestartService
 * returns nothing in either case, so the outcome is visible only in the log.
 */
using C2CClientModule.Interfaces;
using Intel.Ccs.Client.Abstractions;
using System;
using System.ServiceProcess;

namespace C2CClientModule.Utils
{
    internal class ServiceRestarter : IServiceRestarter
    {
        private readonly ILogger _logger;
        private readonly IServiceWrapper _serviceWrapper;

        public ServiceRestarter(ILogger logger, IServiceWrapper serviceWrapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _serviceWrapper = serviceWrapper ?? throw new ArgumentNullException(nameof(serviceWrapper));
        }

        public void RestartService() {

            var serviceName = _serviceWrapper.ServiceName;

            if (string.IsNullOrEmpty(serviceName))
            {
                _logger.LogMessage(LogLevel.Information, $"Can not restart LMS service, because is not installed in the device...", nameof(RestartService));
                return;
            }

            // Read once for logging; the decisions below query the wrapper again.
            ServiceControllerStatus serviceStatus = _serviceWrapper.GetServiceStatus();

            _logger.LogMessage(LogLevel.Information, $"Restarting {serviceName} service...", nameof(RestartService));
            _logger.LogMessage(LogLevel.Information, $"{serviceName} service status: {serviceStatus}", nameof(RestartService));

            // Stop the service if it's not already stopped
            if (!_serviceWrapper.IsServiceStopped())
            {
                _logger.LogMessage(LogLevel.Information, $"Stopping {serviceName} service...", nameof(RestartService));

                if (_serviceWrapper.StopService())
                {
                    _logger.LogMessage(LogLevel.Information, $"{serviceName} service stopped", nameof(RestartService));
                }
                else
                {
                    _logger.LogMessage(LogLevel.Error, $"Unable to stop {serviceName}", nameof(RestartService));
                    // Returning here leaves the service in whatever state the failed stop left it,
                    // and no start is attempted.
                    return;
                }
            }

            // Start the service
            _logger.LogMessage(LogLevel.Information, $"Starting {serviceName} service...", nameof(RestartService));

            // Reached both after a successful stop and when the service was already stopped.
            if (_serviceWrapper.StartService())
            {
                _logger.LogMessage(LogLevel.Information, $"{serviceName} service started", nameof(RestartService));
            }
            else
            {
                _logger.LogMessage(LogLevel.Error, $"Unable to start {serviceName}", nameof(RestartService));
            }
        }
    }

}
