using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Core.Model;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleEvaluator
{
    /// <summary>
    /// Defines methods for evaluating device sensors based on custom query detail models and converting raw
    /// execution into sensor outcome.
    /// </summary>
    /// <remarks>Implementations of this interface provide functionality to process collections of
    /// CustomQueryDetailModel objects and transform their results for downstream consumption. This interface is
    /// intended for use cases involving sensor data evaluation and mapping within a device sensor business logic
    /// context.</remarks>
    public interface IDeviceSensorEvaluator
    {
        /// <summary>
        /// Evaluates a collection of custom query detail models and updates their statuses asynchronously.
        /// </summary>
        /// <param name="customQueryDetailModels">The collection of custom query detail models to evaluate. Cannot be null.</param>
        /// <param name="userSid">The user SID used for sensor execution. Required.</param>
        /// <returns>A task that represents the asynchronous evaluation operation.</returns>
        Task EvaluateAsync(IEnumerable<CustomQueryDetailModel> customQueryDetailModels, string userSid);

        /// <summary>
        /// Evaluates a custom query detail model and maps the raw spawn result to a response object.
        /// </summary>
        /// <param name="model">The custom query detail model to evaluate.</param>
        /// <param name="userSid">The user SID used for sensor execution. Required.</param>
        /// <returns>A sensor execution response.</returns>
        Task<SensorExecutionResponse> EvaluateSensorAsync(CustomQueryDetailModel model, string userSid);
    }
}
