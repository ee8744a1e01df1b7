namespace EvviNo.WUA.DeviceSensor.Business
{
    /// <summary>
    /// Provides an asynchronous query for retrieving sensor metadata from a source, such as a database or
    /// service.
    /// </summary>
    /// <remarks>Implementations of this interface facilitate decoupling the retrieval of sensor metadata from
    /// specific data access technologies. This allows for easier testing and the ability to substitute different
    /// metadata sources without changing consuming code.</remarks>
    public interface ISensorMetaDataQuery
    {
        /// <summary>
        /// Asynchronously retrieves sensor metadata entries.
        /// </summary>
        /// <returns>A task representing the asynchronous operation, with a sequence of DeviceSensorMetaData objects.</returns>
        Task<IEnumerable<DeviceSensorMetaData>> GetSensorMetadataQueryAsync();
    }
}
