namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Property keys of app and profile sub-resources.
    /// </summary>
    public static class AppTags
    {
        public const string ResourceUniqueKey = "resource_unique_key";
    }
}
