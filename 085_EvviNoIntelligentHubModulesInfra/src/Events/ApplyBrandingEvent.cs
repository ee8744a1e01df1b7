/*
 * Messenger message carrying a bool: the parameterless constructor sets true, and the other
 * constructor takes any value.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    public class ApplyBrandingEvent : ValueChangedMessage<bool>
    {
        public ApplyBrandingEvent() : base(true)
        {
            
        }
        public ApplyBrandingEvent(bool value) : base(value)
        {
        }
    }
}
