namespace Core.Provider.Onboarding
{
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;

    /// <summary>
    /// Provider for workspacone enrollment onboarding details
    /// </summary>
    public interface IOnboardingDetailProvider
    {
        /// <summary>
        /// Get device onboarding details
        /// </summary>
        /// <returns>OnboardingDetail</returns>
        OnboardingDetail GetOnboardingDetail();

        /// <summary>
        /// Set device onboardings details
        /// </summary>
        /// <param name="onboardingDetails">onboarding details to be persisted</param>
        void SetOnboardingDetail(OnboardingDetail onboardingDetails);
    }
}
