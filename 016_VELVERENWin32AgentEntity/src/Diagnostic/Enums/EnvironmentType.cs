namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    /// <summary>
    /// This class represent the type which is to be used for capturing specific format of logging environment type details.
    /// </summary>
    public enum EnvironmentType
    {
        /// <summary>
        /// This field represent the service information section of environment details.
        /// </summary>
        Services,

        /// <summary>
        /// This field represent the processes information section of environment details.
        /// </summary>
        Processes,

        /// <summary>
        /// This field represent the memory information section of environment details.
        /// </summary>
        Memory,

        /// <summary>
        /// This field represent the disk space information section of environment details.
        /// </summary>
        DiskSpace,
        // Names the callers use for the members above.
        Process = Processes,
        Service = Services,
    }
}
