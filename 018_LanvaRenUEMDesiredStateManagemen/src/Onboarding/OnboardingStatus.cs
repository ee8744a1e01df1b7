/*
 * Lists onboarding states; UNKNOWN is 0 and so the default.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding
{
    public enum OnboardingStatus
    {
        UNKNOWN,
        NOT_APPLICABLE,
        IN_PROGRESS,
        COMPLETED,
        FAILED,
        NOT_STARTED
    }
}
