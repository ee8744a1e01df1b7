using LiteDB;
using System;

namespace Core.Model
{
    /// <summary>
    /// Local state of one baseline for one user context, compared against ServerStatus before
    /// reporting.
    /// </summary>
    public partial class BaselineStatusModel
    {
        public Guid BaselineId { get; set; }

        public string BaselineName { get; set; }

        public Status Status { get; set; }

        public long ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public long RetryCount { get; set; }

        /// <summary>
        /// Status is the local result and ServerStatus is the last value held for the server side;
        /// the two may differ.
        /// </summary>
        public Status ServerStatus { get; set; }

        public BaselineTemplateType BaselineType { get; set; }

        public string BaselineHash { get; set; }

        public DateTime? LastAppliedDate { get; set; }

        /// <summary>
        /// Names the algorithm that produced BaselineHash, so both must be updated together.
        /// </summary>
        public HashAlgorithm HashType { get; set; }

        /// <summary>
        /// Zero means no version is known; IsBaselineUpgradedInNoUserSession then returns false.
        /// </summary>
        public int BaselineVersion { get; set; }

        /// <summary>
        /// The id is a combination of baselineId + username; to maintain uniqueness
        /// </summary>
        public int Id { get; set; }

        public DateTime? LastReappliedDate { get; set; }

        public DateTime? RanLastBaselineSampleRan { get; set; }

        public ComplianceStatus ComplianceStatus { get; set; }

        public bool? HasMachinePolicies { get; set; }

        public bool? HasUserPolicies { get; set; }

        public DateTime? CreatedOn { get; set; }

        public bool HasPrerequisiteFailures { get; set; }

        public PrerequisiteFailureModel PrerequisiteFailureModel { get; set; }

        // Since a Baseline can have both machine Settings and UserSettings, we need to track
        // if the Baseline has been applied at least once with the machine context as this is where we will apply machine settings. If this is not true then we are going to have to get the list if users from Win32Agent and apply to all
        public bool? InstalledInUserSession { get; set; } = true;

        // Since a Baseline can have both machine Settings and UserSettings, we need to track
        // if the Baseline sample has been run at least once with the machine context, as this is where we will be checking compliance for machine Settings. If this is not true then we are going to have to get the list if users from Win32Agent and apply to all
        public bool? ComplianceCheckedInUserSession { get; set; } = true;

        public bool? ReappliedInUserSession { get; set; } = true;

        // The UserSessionInstalledVersion and InstalledInUserSession is being used to track when admin change a deployed baseline version from  userContext to Machine and insert a new row with InstalledInUserSession as False
        public int? UserSessionInstalledVersion { get; set; }

        /// <summary>
        /// True only when the baseline was installed without a user session at an older, nonzero
        /// version. Example: InstalledInUserSession false, UserSessionInstalledVersion 2 and
        /// BaselineVersion 3 give true. A null InstalledInUserSession counts as true, and a null
        /// UserSessionInstalledVersion counts as BaselineVersion, so either null gives false.
        /// </summary>
        public bool IsBaselineUpgradedInNoUserSession()
        {
            if (this.BaselineVersion == 0)
            {
                return false;
            }

            bool installedInUserSession = this.InstalledInUserSession.GetValueOrDefault(true);
            int userSessionInstalledVersion = this.UserSessionInstalledVersion.GetValueOrDefault(this.BaselineVersion);

            return !installedInUserSession && userSessionInstalledVersion != 0 && userSessionInstalledVersion < this.BaselineVersion;
        }

        /// <summary>
        /// Only a CONFIRMED_REMOVAL row can qualify. A null InstalledInUserSession counts as true,
        /// so it gives false.
        /// </summary>
        public bool IsBaselineRemovedInNoUserSession()
        {
            if (this.Status == Status.CONFIRMED_REMOVAL)
            {
                return !this.InstalledInUserSession.GetValueOrDefault(true);
            }

            return false;
        }

        /// <summary>
        /// True when installed without a user session, with UserSessionInstalledVersion exactly 0
        /// and no user policies. A null HasUserPolicies counts as true, so it gives false. A null
        /// version becomes BaselineVersion, so it qualifies only when that is 0.
        /// </summary>
        public bool IsBaselineWithOnlyMachinePoliciesInstalledInNoUserSession()
        {
            bool installedInUserSession = this.InstalledInUserSession.GetValueOrDefault(true);
            int userSessionInstalledVersion = this.UserSessionInstalledVersion.GetValueOrDefault(this.BaselineVersion);
            bool hasUserPolicies = this.HasUserPolicies.GetValueOrDefault(true);

            return !installedInUserSession && userSessionInstalledVersion == 0 && !hasUserPolicies;
        }
    }
}
