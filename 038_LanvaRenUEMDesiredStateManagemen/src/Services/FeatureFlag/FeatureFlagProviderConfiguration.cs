namespace LanvaRen.UEM.DesiredStateManagement.Services.FeatureFlag;

public class FeatureFlagProviderConfiguration
{
    public bool FallbackToTenantUUIDIfCustomerUUIDIsNull { get; set; } = false;

    /// <summary>
    /// Flag to fetch UEM feature flag via customer uuid.
    /// </summary>
    public bool UseCustomerUuidForUEMFeatureFlagCalls { get; set; } = true;

    public int CacheExpiryInMinutes { get; set; } = 15;

    public int BulkFetchLockerPoolSize { get; set; } = 100;

    /// <summary>
    /// Duration (in seconds) to cache tenant IDs that failed during bulk fetch.
    /// </summary>
    public int BulkFetchFailureCacheExpirySeconds { get; set; } = 10;
}
