/*
 * Messenger message asking for the cover page; the parameterless constructor carries true and the
 * other carries any given value.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    public class ShowCoverPageEvent : ValueChangedMessage<bool>
    {
        public ShowCoverPageEvent() : base(true)
        {

        }
        public ShowCoverPageEvent(bool value) : base(value)
        {
        }
    }
}
