namespace EvviNo.Hub.Common.Enums.DeviceCommands
{
    /// <summary>
    /// Enum for different service actions supported via device commands.
    /// </summary>
    public enum ServiceActions
    {
        /// <summary>
        /// To start a service.
        /// </summary>
        Start = 0,

        /// <summary>
        /// To stop a service.
        /// </summary>
        Stop = 1,

        /// <summary>
        /// To restart a service.
        /// </summary>
        Restart = 2,

        /// <summary>
        /// To pause a service.
        /// </summary>
        Pause = 3,

        /// <summary>
        /// To resume a service.
        /// </summary>
        Resume = 4
    }
}
