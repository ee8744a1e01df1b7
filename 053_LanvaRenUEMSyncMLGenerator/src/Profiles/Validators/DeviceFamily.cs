namespace LanvaRen.UEM.SyncML.Generator.Profiles.Validators
{
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;

    /// <summary>
    /// Named model-family thresholds that payload generators compare a device against.
    /// </summary>
    public static class DeviceFamily
    {
        /// <summary>
        /// The Windows 8.1 family, WindowsOne in <see cref="ModelFamily"/>.
        /// </summary>
        public const ModelFamily Windows81 = ModelFamily.WindowsOne;
    }
}
