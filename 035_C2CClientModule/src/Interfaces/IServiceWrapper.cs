using System.ServiceProcess;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// This Interface will provide the Service outputs to the Module Properties
    /// </summary>
    internal interface IServiceWrapper
    {
        /// <summary>
        /// This will provide Service name to the Module Properties
        /// </summary>
        string ServiceName { get; }
        /// <summary>
        /// This API may return true if the service is running, if the service is not running and it is in startpending/stop pending state then API may return False
        /// </summary>
        /// <returns>A Function returns the values as True if the service is running, else it will return as False</returns>
        bool IsServiceRunning();
        /// <summary>
        /// This API will return true if the service is in a 'Stopped' state, API may return false if service is not stopped state
        /// </summary>
        /// <returns>A Function returns True if the serive is "Stopped", False if the service is not in stopped state</returns>
        bool IsServiceStopped();
        /// <summary>
        /// Use this API when you want to start an specific service state. 
        /// </summary>
        /// <returns>A Function returns the values as True if the service is Stopped to Running, Else it will return as False</returns>
        bool StartService();
        /// <summary>
        /// Use this API when you want to Stop an specific service. 
        /// </summary>
        /// <returns>A Function returns the values as True if the service is stopped, Else it will return as False</returns>
        bool StopService();
        /// <summary>
        /// Use this API to get an Specific service status
        /// </summary>
        /// <returns>A Function returns the Service current status</returns>
        ServiceControllerStatus GetServiceStatus();
    }
}
