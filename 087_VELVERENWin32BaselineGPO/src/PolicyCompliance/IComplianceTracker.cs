using VELVEREN.Win32.BaselineGPO.Model.Compliance;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    /// <summary>
    /// Reads expected policy values from a baseline and compares them with the device state.
    /// </summary>
    public interface IComplianceTracker
    {
        BaselineReport ReadPoliciesFromBaseline(string policyFileLocation);

        /// <summary>
        /// When exportFilePath is null no export file is written.
        /// </summary>
        Task<BaselineReport> ReadFromDeviceAsync(BaselineReport baselineReport, string? exportFilePath = null);

        Task<BaselineReport?> ProcessLocalGroupPoliciesAsync(string policyFile, GpoResult? reportMetaData = null, string? exportFilePath = null, bool? hasActiveUserSession = true);

        /// <summary>
        /// Returns null when the metadata yields no report.
        /// </summary>
        BaselineReport? ReadPoliciesFromMetadata(GpoResult reportMetadata, bool? hasActiveUserSession = true);
    }
}
