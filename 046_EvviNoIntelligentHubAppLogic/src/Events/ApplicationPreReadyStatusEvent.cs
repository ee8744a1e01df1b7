/*
 * A signal-only messenger message; its single constructor fixes the carried boolean at true.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class ApplicationPreReadyStatusEvent : ValueChangedMessage<bool>
    {
        public ApplicationPreReadyStatusEvent() : base(true) { }
    }
}
