/*
 * Declares an asynchronous step that processes a local group policy file into a nullable
 * BaselineReport.
 */
using VELVEREN.Win32.BaselineGPO.Model.Compliance;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public partial interface IComplianceTracker
    {
        /// <summary>
        /// The report metadata and export path default to null, and hasActiveUserSession is a
        /// nullable bool that defaults to true.
        /// </summary>
        Task<BaselineReport?> ProcessLocalGroupPoliciesAsync(string policyFile, GpoResult? reportMetaData = null, string? exportFilePath = null, bool? hasActiveUserSession = true);
    }
}
