/*
 * A boolean messenger message whose value the sender must supply, because there is no
 * parameterless constructor.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class ApplicationActivatedEvent : ValueChangedMessage<bool>
    {
        public ApplicationActivatedEvent(bool value) : base(value) { }
    }
}
