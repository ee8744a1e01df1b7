namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Install context names the deployment agent reads.
    /// </summary>
    public static class InstallContext
    {
        public const string DEVICE = "Device";
        public const string USER = "User";
    }
}
