/*
 * Messenger message asking for the privacy page; the parameterless constructor carries true and
 * the other carries any given value.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    public class ShowPrivacyPageEvent : ValueChangedMessage<bool>
    {
        public ShowPrivacyPageEvent() : base(true)
        {

        }
        public ShowPrivacyPageEvent(bool value) : base(value)
        {
        }
    }
}
