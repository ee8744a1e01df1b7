namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enumeration to describe windows build version.
    /// </summary>
    public enum BuildVersion
    {
        /// <summary>
        /// Unknown version.
        /// </summary>
        Unknown,

        /// <summary>
        /// Threshold 1 - 10240
        /// </summary>
        Threshold1,

        /// <summary>
        /// Threshold 2 - 10586
        /// </summary>
        Threshold2,

        /// <summary>
        /// Anniversary - 14393
        /// </summary>
        Anniversary,

        /// <summary>
        /// Creators Update - 15063
        /// </summary>
        Creators,

        /// <summary>
        /// FallCreators Update - 16299
        /// </summary>
        FallCreators,

        /// <summary>
        /// Version 1803 - 17134
        /// </summary>
        V1803,

        /// <summary>
        /// Version 1809
        /// </summary>
        V1809,

        /// <summary>
        /// Version 1903
        /// </summary>
        V1903,

        /// <summary>
        /// Version 2004
        /// </summary>
        V2004,

        /// <summary>
        /// Version 2104
        /// </summary>
        V2104,

        /// <summary>
        /// The minimum build version capable of 1DS WinRT transmission - 11.22000 Version 21H2.
        /// </summary>
        V1122000
    }
}
