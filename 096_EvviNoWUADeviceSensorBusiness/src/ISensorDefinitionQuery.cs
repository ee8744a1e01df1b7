namespace EvviNo.WUA.DeviceSensor.Business
{
    /// <summary>
    /// Represents a contract for retrieving a sensor definition based on its corresponding metadata
    /// asynchronously.
    /// </summary>
    public interface ISensorDefinitionQuery
    {
        /// <summary>
        /// Asynchronously retrieves the sensor definition that corresponds to the specified sensor metadata.
        /// </summary>
        /// <param name="sensorMetaData">The metadata that identifies the sensor whose definition is to be retrieved.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the <see cref="SensorDefinition"/>.</returns>
        Task<SensorDefinition> GetDefinitionForMetaDataAsync(DeviceSensorMetaData sensorMetaData);
    }
}
