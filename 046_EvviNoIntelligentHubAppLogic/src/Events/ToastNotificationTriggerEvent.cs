/*
 * A messenger message that carries the ToastNotificationType chosen by the sender, so that any
 * recipient can branch on the notification type it receives.
 */
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.App.Logic.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class ToastNotificationTriggerEvent : ValueChangedMessage<ToastNotificationType>
    {
        public ToastNotificationTriggerEvent(ToastNotificationType value) : base(value) { }
    }
}
