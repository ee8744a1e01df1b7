using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represent the object for onboarding completed status and a list of excluded resources.
    /// </summary>
    public class OnboardingExcludedResources
    {
        /// <summary>
        /// Represent whether onboarding is completed or not.
        /// </summary>
        public bool IsOnboardingCompleted { get; set; }

        /// <summary>
        /// Resource which are excluded from device check-in.
        /// </summary>
        public List<Resource> ExcludedResources { get; set; }
    }
}
