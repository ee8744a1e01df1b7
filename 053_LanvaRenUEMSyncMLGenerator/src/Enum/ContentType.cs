namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    ///  Content Type for Application is strictly aligned with Hub team.
    ///  
    ///  Platform generates payload for module configuration, which is string.
    ///  Platform converts this string to module configuration object and send to Hub.
    ///  These types are mapped to Hub team enums
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Unknown is also the fallback of ContentTypeSnakeCaseConverter for unparsable input.
        /// </summary>
        Unknown,
        Application,
        UninstallScript,
        DetectionScript,
        TargetedSystemUpdate,
        ApplicationPatch,
        ApplicationTransform
    }
}
