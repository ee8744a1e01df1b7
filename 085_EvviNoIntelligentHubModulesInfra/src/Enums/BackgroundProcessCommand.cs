namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Represents commands which can be processed by the background process.
    /// </summary>
    public enum BackgroundProcessCommand
    {
        /// <summary>
        /// Start process.
        /// </summary>
        Start = 0,

        /// <summary>
        /// Stop process.
        /// </summary>
        Stop = 1,
    }
}
