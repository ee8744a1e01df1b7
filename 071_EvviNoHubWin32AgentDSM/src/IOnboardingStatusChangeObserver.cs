/*
 * Declares a single Subscribe call for observing onboarding status changes.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface IOnboardingStatusChangeObserver
    {
        void Subscribe();
    }
}
