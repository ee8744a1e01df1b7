/*
 * A messenger message that carries an integer count; the constructor passes the count through
 * without any range check.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class UpdateNotificationBadgeCountEvent : ValueChangedMessage<int>
    {
        public UpdateNotificationBadgeCountEvent(int value) : base(value) { }
    }
}
