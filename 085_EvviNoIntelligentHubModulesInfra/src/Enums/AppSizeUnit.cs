namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enum to represent the size units of app.
    /// </summary>
    public enum AppSizeUnit
    {
        /// <summary>
        /// Byte.
        /// </summary>
        bytes = 0,

        /// <summary>
        /// Kb.
        /// </summary>
        KB = 1,

        /// <summary>
        /// Mb.
        /// </summary>
        MB = 2,

        /// <summary>
        /// Gb.
        /// </summary>
        GB = 3
    }
}
