using VELVEREN.Win32.Agent.Entity.DeviceSensors;

namespace EvviNo.WUA.DeviceSensor.Business.Interfaces
{
    /// <summary>
    /// Defines a contract for executing device sensor commands or scripts and returning the execution result.
    /// </summary>
    public interface IDeviceSensorExecutor
    {
        /// <summary>
        /// Executes a device sensor operation asynchronously based on the specified sensor definition.
        /// </summary>
        /// <param name="definition">The sensor definition that specifies the details of the sensor operation to execute.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the <see cref="SensorExecutionResponse"/>, which includes the output or error details from the sensor command or script execution.</returns>
        Task<SensorExecutionResponse> ExecuteSensorAsync(SensorDefinition definition);
    }
}
