/*
 * A boolean messenger message that carries true when built without an argument, or the given value
 * otherwise.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class CloseAccountDialogEvent : ValueChangedMessage<bool>
    {
        public CloseAccountDialogEvent() : base(true) { }
        public CloseAccountDialogEvent(bool value) : base(value) { }
    }
}
