/*
 * A signal-only messenger message; its sole constructor sets the value to true.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class UserLoggedOutEvent : ValueChangedMessage<bool>
    {
        public UserLoggedOutEvent() : base(true) { }
    }
}
