/*
 * Declares a factory that chooses a raw notification handler for the given notification.
 */
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IRawNotificationHandlerFactory
    {
        IRawNotificationHandler GetRawNotificationHandler(RawNotification notification);
    }
}
