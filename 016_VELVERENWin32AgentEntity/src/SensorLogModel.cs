namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// Sensor Log Model class.
    /// </summary>
    public class SensorLogModel
    {
        /// <summary>
        /// Gets or sets sensor name.
        /// </summary>
        public string SensorName { get; set; }

        /// <summary>
        /// Gets or sets user sid.
        /// </summary>
        public string UserSid { get; set; }

        /// <summary>
        /// Gets or sets sensor logs.
        /// </summary>
        public string SensorLogs { get; set; }
    }
}
