/*
 * Converts a hub button message, which carries one of three button kinds, into the matching
 * Windows toast button. BuildControl branches on which kind is set and hands that payload to a
 * per-kind helper. Custom buttons always activate in the background. Snooze and dismiss buttons
 * use the toolkit's parameterless constructor when their content is empty. The shared controls
 * builder calls BuildControl once for each hub button.
 */
namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    using Microsoft.Toolkit.Uwp.Notifications;

    public class ButtonsBuilder : ControlsBuilder<Hub.HubApi.HubToastNotification.Button, IToastButton>
    {
        public override IToastButton BuildControl(Hub.HubApi.HubToastNotification.Button hubControl)
        {
            switch (hubControl.ButtonTypeCase)
            {
                case Hub.HubApi.HubToastNotification.Button.ButtonTypeOneofCase.Button_:
                    return CustomButton(hubControl.Button_);
                case Hub.HubApi.HubToastNotification.Button.ButtonTypeOneofCase.SnoozeButton:
                    return GetSnoozeButtion(hubControl.SnoozeButton);
                case Hub.HubApi.HubToastNotification.Button.ButtonTypeOneofCase.DimissButton:
                    return GetDismissButton(hubControl.DimissButton);
                default:
                    // Reached when no button kind is set. GetWindowsToastControls does not catch
                    // this exception, so one such button fails the whole list.
                    throw new ControlBuilderException($"No builder is registered for {hubControl.ButtonTypeCase}.");
            }
        }

        private IToastButton CustomButton(Hub.HubApi.HubToastNotification.BasicButton buttonField)
        {
            var button = new ToastButton(buttonField.Content, buttonField.Arguments);
            // The image is set only for a non-empty URI, so an empty field leaves the toolkit
            // default in place.
            if (!string.IsNullOrEmpty(buttonField.ImageUri))
            {
                button.ImageUri = buttonField.ImageUri;
            }
            // A click on a custom button is handled as a background activation, so the app is not
            // brought to the foreground.
            button.ActivationType = ToastActivationType.Background;
            // The check compares StayAfterClick with true, so false keeps the toast's default
            // dismissal. PendingUpdate keeps the toast on screen after the click so that it can be
            // updated.
            if (buttonField.StayAfterClick == true)
            {
                button.ActivationOptions = new ToastActivationOptions()
                {
                    AfterActivationBehavior = ToastAfterActivationBehavior.PendingUpdate
                };
            }
            return button;
        }

        private IToastButton GetSnoozeButtion(Hub.HubApi.HubToastNotification.SnoozeButton snoozeField)
        {
            ToastButtonSnooze button;
            // Empty or null content falls back to the toolkit's default snooze button.
            if (!string.IsNullOrEmpty(snoozeField.Content))
            {
                button = new ToastButtonSnooze(snoozeField.Content);
            }
            else
            {
                button = new ToastButtonSnooze();
            }

            if (!string.IsNullOrEmpty(snoozeField.ImageUri))
            {
                button.ImageUri = snoozeField.ImageUri;
            }

            // Linking the snooze button to the selection box id lets the user pick the snooze
            // interval from that input.
            if (snoozeField.SelectionBox != null)
            {
                button.SelectionBoxId = snoozeField.SelectionBox.Id;
            }

            return button;
        }

        private IToastButton GetDismissButton(Hub.HubApi.HubToastNotification.DismissButton dismissField)
        {
            ToastButtonDismiss button;
            // Empty or null content falls back to the toolkit's default dismiss button.
            if (!string.IsNullOrEmpty(dismissField.Content))
            {
                button = new ToastButtonDismiss(dismissField.Content);
            }
            else
            {
                button = new ToastButtonDismiss();
            }

            if (!string.IsNullOrEmpty(dismissField.ImageUri))
            {
                button.ImageUri = dismissField.ImageUri;
            }
            return button;
        }
    }
}
