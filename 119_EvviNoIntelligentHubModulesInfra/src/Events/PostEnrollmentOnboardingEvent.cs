/*
 * Messenger message that signals post-enrollment onboarding; its value is always true.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Events
{
    public class PostEnrollmentOnboardingEvent : ValueChangedMessage<bool>
    {
        public PostEnrollmentOnboardingEvent()
            : base(true)
        {
        }
    }
}
