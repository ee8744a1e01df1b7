/*
 * Turns a hub context menu into toast context menu items, and each item activates in the
 * background. A missing menu or a missing button list yields null rather than an empty sequence,
 * so callers must check for null. Select is lazy, so the items are built only when the result is
 * enumerated.
 */
namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    using Microsoft.Toolkit.Uwp.Notifications;
    using System.Collections.Generic;
    using System.Linq;

    public class ContextMenuBuilder
    {
        public IEnumerable<ToastContextMenuItem> GetContenxtMenu(Hub.HubApi.HubToastNotification.ContextMenu contextMenu)
        {
            if (contextMenu == null)
            {
                return null;
            }

            var buttons = contextMenu.ContextMenuButtons;
            if (buttons == null)
            {
                return null;
            }

            return buttons.Select(GetToastContextMenuItem);
        }

        public ToastContextMenuItem GetToastContextMenuItem(Hub.HubApi.HubToastNotification.BasicButton button)
        {
            return new ToastContextMenuItem(button.Content, button.Arguments)
            {
                ActivationType = ToastActivationType.Background
            };
        }
    }
}
