/*
 * Messenger message sent when the privacy flow ends without a pending enrollment request.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    public class ShowAccountDialogEvent : ValueChangedMessage<bool>
    {
        public ShowAccountDialogEvent() : base(true)
        {

        }
    }
}
