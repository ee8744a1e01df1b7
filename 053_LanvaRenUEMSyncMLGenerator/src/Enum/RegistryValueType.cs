namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Backed by a byte starting at 1, so the zero value of a default instance names no member.
    /// </summary>
    public enum RegistryValueType : byte
    {
        /// <summary>
        /// Unicode nul terminated string
        /// </summary>
        REG_SZ = 1,

        /// <summary>
        /// Free form binary
        /// </summary>
        REG_BINARY = 2,

        /// <summary>
        /// 32-bit number
        /// </summary>
        REG_DWORD = 3,

        /// <summary>
        /// 64-bit number
        /// </summary>
        REG_QWORD = 4,

        /// <summary>
        /// Multiple Unicode strings
        /// </summary>
        REG_MULTI_SZ = 5,

        /// <summary>
        /// Unicode nul terminated string will expand environment variables
        /// </summary>
        REG_EXPAND_SZ = 6,

        /// <summary>
        /// Unicode string representing a version number
        /// </summary>
        VERSION = 7
    }
}
