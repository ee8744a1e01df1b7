/*
 * Holds the names of the three compliance trackers (ADMX, security policy and audit policy) as
 * string constants.
 */
namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public static class ComplianceTrackerConstants
    {
        /// <summary>
        /// Each value equals its constant's name, so a name and its value can be used
        /// interchangeably.
        /// </summary>
        public const string AdmxComplianceTracker = "AdmxComplianceTracker";
        public const string SecurityPolicyComplianceTracker = "SecurityPolicyComplianceTracker";
        public const string AuditPolicyComplianceTracker = "AuditPolicyComplianceTracker";
    }
}
