/*
 * Failure kinds for a bulk flag fetch: UemApiError is 0, ResultFail 1.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    #pragma warning disable CS1591
    public enum FeatureFlagBulkFetchFailureKind
    {
        UemApiError,
        ResultFail,
    }
    #pragma warning restore CS1591
}
