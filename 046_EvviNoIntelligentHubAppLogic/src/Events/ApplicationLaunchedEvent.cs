/*
 * A boolean messenger message; the parameterless constructor sends true, and the other constructor
 * lets the sender choose the value.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class ApplicationLaunchedEvent : ValueChangedMessage<bool>
    {
        public ApplicationLaunchedEvent() : base(true) { }
        public ApplicationLaunchedEvent(bool value) : base(value) { }
    }
}
