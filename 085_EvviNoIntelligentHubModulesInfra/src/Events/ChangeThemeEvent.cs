/*
 * Messenger message whose only constructor fixes its bool value at true.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    public class ChangeThemeEvent : ValueChangedMessage<bool>
    {
        public ChangeThemeEvent() : base(true)
        {
        }
    }
}
