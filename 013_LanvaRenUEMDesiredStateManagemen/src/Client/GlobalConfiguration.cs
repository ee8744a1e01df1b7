namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// The process-wide configuration that every API instance merges its own settings onto.
    /// </summary>
    public static class GlobalConfiguration
    {
        public static IReadableConfiguration Instance { get; set; } = new Configuration();
    }
}
