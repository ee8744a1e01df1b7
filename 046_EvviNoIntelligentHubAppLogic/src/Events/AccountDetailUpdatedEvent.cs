/*
 * Wraps a UserInfo in a ValueChangedMessage so that a messenger can deliver it as the new value.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class AccountDetailUpdatedEvent : ValueChangedMessage<UserInfo>
    {
        public AccountDetailUpdatedEvent(UserInfo value) : base(value) { }
    }
}
