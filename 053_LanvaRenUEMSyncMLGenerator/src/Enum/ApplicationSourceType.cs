namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Application source type represents source type of application.
    /// Build.Common project, which contains enums, can not be referenced in this project.So, it kept seperately.
    /// </summary>
    public enum ApplicationSourceType
    {
        /// <summary>
        /// Default value of the enum, used when no source type is set.
        /// </summary>
        Unknown,
        Internal,
        External,
        Purchased
    }
}
