namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// SKU type for Windows SFD application. Online options are used for isolation mode where as offline options for restricted mode.
    /// Build.Common project, which contains enums, can not be referenced in this project.So, it kept seperately.
    /// </summary>
    public enum SkuType
    {
        /// <summary>
        /// Zero value for an unset SKU; Both covers the union of the two modes.
        /// </summary>
        Unknown,
        Online,
        Offline,
        Both // Combination of Online & Offline Mode  
    }
}
