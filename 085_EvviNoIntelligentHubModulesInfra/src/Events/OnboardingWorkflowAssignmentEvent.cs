using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to notify if a onboarding workflow if assigned or not.
    /// </summary>
    public class OnboardingWorkflowAssignmentEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="OnboardingWorkflowAssignmentEvent"/>
        /// </summary>
        /// <param name="hasOnboardingWorkflow">Does assigned onboarding workflow exist or not.</param>
        public OnboardingWorkflowAssignmentEvent(bool hasOnboardingWorkflow) : base(hasOnboardingWorkflow)
        {
        }
    }
}
