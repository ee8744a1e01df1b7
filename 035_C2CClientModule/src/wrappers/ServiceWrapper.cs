/*
 * Wraps a ServiceController for one named Windows service. Callers treat an empty ServiceName as a
 * sign that the service is absent. Start and stop each issue the command, then wait up to 30
 * seconds for the target status. Any exception is logged and returns false. Otherwise the status
 * is refreshed and compared before success is reported.
 */
using Intel.Ccs.Client.Abstractions;
using C2CClientModule.Interfaces;
using System;
using System.ServiceProcess;

namespace C2CClientModule.wrappers
{
     internal class ServiceWrapper : IServiceWrapper
    {
        private readonly ILogger _logger;
        private readonly string _serviceName;
        private readonly ServiceController _serviceController;

        public string ServiceName => _serviceName;

        public ServiceWrapper(ILogger logger, string serviceName)
        {
            // Throws ArgumentNullException for an empty string as well as for null.
            if (string.IsNullOrEmpty(serviceName))
            {
                throw new ArgumentNullException(nameof(serviceName));
            }
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            try
            {
                _serviceController = new ServiceController(serviceName);
                // Reading ServiceName is where ServiceController looks up the service, so an
                // unknown name raises an exception here and reaches the catch.
                _serviceName = _serviceController.ServiceName;
            }
            catch (Exception)
            {
                // The status methods assume a usable controller, so callers check ServiceName
                // first, as ServiceRestarter does.
                _serviceName = string.Empty;
            }
        }
        /// <summary>
        /// Compared after a refresh, so pending states such as StartPending count as neither
        /// running nor stopped.
        /// </summary>
        public bool IsServiceRunning()
        {
            if (GetServiceStatus() == ServiceControllerStatus.Running)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsServiceStopped()
        {
            if (GetServiceStatus() == ServiceControllerStatus.Stopped)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool StartService()
        {
            try
            {
                _serviceController.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException after 30 seconds,
                // which the first catch handles. The specific catches sit before the general
                // Exception catch so they are reached.
                _serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                _logger.LogMessage(LogLevel.Error, $"Timeout starting {_serviceName} service", nameof(StartService));
                return false;
            }
            catch (InvalidOperationException)
            {
                // Start on a service that is already running raises InvalidOperationException, so
                // StartService returns false in that case.
                _logger.LogMessage(LogLevel.Error, $"Failed starting {_serviceName} service. Invalid operation", nameof(StartService));
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogLevel.Error, $"Unexpected error starting {_serviceName} service: {ex.Message}", nameof(StartService));
                return false;
            }

            // Re-reads the status after the wait and reports success only for Running.
            var serviceStatus = GetServiceStatus();
            if (serviceStatus != ServiceControllerStatus.Running)
            {
                return false;
            }
            return true;
        }

        public bool StopService()
        {
            try
            {
                // Stop on a service that is not running raises InvalidOperationException and
                // returns false; ServiceRestarter skips this call when the service is already
                // stopped.
                _serviceController.Stop();
                _serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                _logger.LogMessage(LogLevel.Error, $"Timeout stopping {_serviceName} service", nameof(StopService));
                return false;

            }
            catch (InvalidOperationException)
            {
                _logger.LogMessage(LogLevel.Error, $"Failed stopping {_serviceName} service. Invalid operation", nameof(StopService));
                return false;

            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogLevel.Error, $"Unexpected error stopping {_serviceName} service: {ex.Message}", nameof(StopService));
                return false;

            }

            var serviceStatus = GetServiceStatus();
            if (serviceStatus != ServiceControllerStatus.Stopped)
            {
                return false;
            }
            return true;
        }

        public ServiceControllerStatus GetServiceStatus()
        {
            // ServiceController caches Status, so without Refresh each call would return the value
            // from the previous read.
            _serviceController.Refresh();
            return _serviceController.Status;
        }
    }
}
