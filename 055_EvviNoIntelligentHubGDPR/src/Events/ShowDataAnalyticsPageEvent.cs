/*
 * Messenger message asking for the data analytics page; the parameterless constructor carries true
 * and the other carries any given value.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    public class ShowDataAnalyticsPageEvent : ValueChangedMessage<bool>
    {
        public ShowDataAnalyticsPageEvent() : base(true)
        {

        }
        public ShowDataAnalyticsPageEvent(bool value) : base(value)
        {
        }
    }
}
