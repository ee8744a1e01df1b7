/*
 * Messenger message that asks GdprNavigationService to leave the privacy flow; the parameterless
 * constructor carries true.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    public class NavigateOutOfGdprEvent : ValueChangedMessage<bool>
    {
        public NavigateOutOfGdprEvent() : base(true)
        {

        }

        public NavigateOutOfGdprEvent(bool value) : base(value)
        {
        }
    }
}
