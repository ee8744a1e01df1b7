namespace EvviNo.Hub.DeviceState
{
    using Newtonsoft.Json;

    /// <summary>
    /// Entity for strongly typed device state sensor.
    /// </summary>
    /// <typeparam name="T">
    /// The type of value in the state value.
    /// </typeparam>
    public sealed class DeviceStateSensorEntity<T> : IDeviceStateSensorEntity
    {
        /// <summary>
        /// Gets or sets the name of the state sensor.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the state sensor.
        /// </summary>
        [JsonProperty("value")]
        public T Value { get; set; }
    }
}
