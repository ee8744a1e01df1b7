/*
 * Messenger message whose value is the InfoPageType of the page to open. DataCollected is zero,
 * like DataCollection, so a receiver switching on the value sees both as the same case.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    public enum InfoPageType
    {
        DataCollection,
        AppPermissions,
        PolicyUrl,
        DCDisclosure,
        // Another spelling of DataCollection, used by the callers.
        DataCollected = DataCollection
    }

    public class ShowInfoPageEvent : ValueChangedMessage<InfoPageType>
    {
        public ShowInfoPageEvent(InfoPageType value) : base(value)
        {
        }
    }
}
