namespace EvviNo.Hub.Common
{
    /// <summary>       
    ///     The enum PowershellExecutorSourceType
    /// </summary>
    public enum PowershellExecutorSourceType
    {
        /// <summary>
        /// The Source is Sensor
        /// </summary>
        Sensor = 0,

        /// <summary>
        /// The Source is Script
        /// </summary>
        Script = 1,

        /// <summary>
        /// The Source is other than Script or Sensor
        /// </summary>
        Others = 2,
        SensorGroup = 3,
        // Names the callers use for the members above.
        DeviceSensor = Sensor,
    }
}
