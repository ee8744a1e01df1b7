/*
 * Records why a bulk feature flag fetch failed: failure kind, HTTP status code, response body,
 * result error code and a reason.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class FeatureFlagBulkFetchFailureCacheEntry
    {
        public FeatureFlagBulkFetchFailureKind FailureKind { get; set; }

        public int HttpStatusCode { get; set; }

        public string ResponseBody { get; set; }

        public Result.ResultErrorCode ErrorCode { get; set; }

        public string Reason { get; set; }
    }
}
