namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Units of measurement for disk space
    /// </summary>
    public enum DiskSpaceUnit
    {
        /// <summary>
        /// Zero value for an unset unit; the other units follow in increasing size.
        /// </summary>
        Unknown,
        /// <summary>
        /// Kilo bytes
        /// </summary>
        KB,
        /// <summary>
        /// Mega bytes
        /// </summary>
        MB,
        /// <summary>
        /// Giga bytes
        /// </summary>
        GB //Do not go beyond GB.
    }
}
