/*
 * Converts hub input field messages into toolkit toast inputs. A text box becomes a ToastTextBox,
 * and a selection box becomes a ToastSelectionBox whose items get positional ids. BuildControl
 * picks the converter from the field's oneof case. Each converter requires an Id, copies optional
 * strings only when they are non-empty, and reports bad input by throwing ControlBuilderException.
 */
using System;
using System.Linq;
using Microsoft.Toolkit.Uwp.Notifications;
using HubToastNotification = EvviNo.Hub.HubApi.HubToastNotification;

namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    public class InputControlsBuilder : ControlsBuilder<HubToastNotification.InputField, IToastInput>
    {
        public override IToastInput BuildControl(HubToastNotification.InputField hubControl)
        {
            HubToastNotification.InputField hubInputField = hubControl;
            // Only TextBox and SelectionBox are handled; any other case, including a field with
            // nothing set, throws instead of returning null.
            switch (hubInputField.InputTypeCase)
            {
                case HubToastNotification.InputField.InputTypeOneofCase.TextBox:
                    return GetToastTextBox(hubInputField.TextBox);
                case HubToastNotification.InputField.InputTypeOneofCase.SelectionBox:
                    return GetToastSelectionBox(hubInputField.SelectionBox);
                default:
                    throw new ControlBuilderException($"No builder is registered for parsing {hubInputField.InputTypeCase}");
            }
        }

        /// <summary>
        /// Convert protoUI type to ToastContent text box that is accepted for toast
        /// </summary>
        /// <param name="inputTextBox"></param>
        /// <returns></returns>
        private ToastTextBox GetToastTextBox(HubToastNotification.InputTextBox inputTextBox)
        {
            // The Id names the input in the toast, so a missing or empty Id stops the build with
            // ControlBuilderException.
            if (string.IsNullOrEmpty(inputTextBox.Id))
            {
                throw new ControlBuilderException("Id is mandatory field for selection input box to identify it");
            }
            var textBox = new ToastTextBox(inputTextBox.Id);
            // Empty strings are skipped so that Title, PlaceholderContent and DefaultInput keep
            // their toolkit defaults instead of being set to empty text.
            if (!string.IsNullOrEmpty((inputTextBox.Title)))
            {
                textBox.Title = inputTextBox.Title;
            }
            if (!string.IsNullOrEmpty((inputTextBox.PlaceHolderContent)))
            {
                textBox.PlaceholderContent = inputTextBox.PlaceHolderContent;
            }
            if (!string.IsNullOrEmpty((inputTextBox.Content)))
            {
                textBox.DefaultInput = inputTextBox.Content;
            }
            return textBox;
        }
        /// <summary>
        /// Convert protoUI type to ToastContent Select box that is accepted for toast
        /// </summary>
        /// <param name="selectionBoxField"></param>
        /// <returns></returns>
        private ToastSelectionBox GetToastSelectionBox(HubToastNotification.InputSelectionBox selectionBoxField)
        {
            if (string.IsNullOrEmpty(selectionBoxField.Id))
            {
                throw new ControlBuilderException("Id is mandatory field for selection box to identify it");
            }
            var selectionBox = new ToastSelectionBox(selectionBoxField.Id);
            if (!string.IsNullOrEmpty(selectionBoxField.Title))
            {
                selectionBox.Title = selectionBoxField.Title;
            }
            // Item ids below are the item positions written as strings, so the selected index
            // written as a string names the item at that position. For Items Low, Medium, High and
            // SelectedIndex 2, the items get ids 0, 1 and 2 and the default id is 2, which selects
            // High. The default is set whether or not any items exist.
            selectionBox.DefaultSelectionBoxItemId = selectionBoxField.SelectedIndex.ToString();
            if (selectionBoxField.Items.Any())
            {
                // Items keep their input order, and the item at index i gets the id i.
                for (int i = 0; i < selectionBoxField.Items.Count; i++)
                {
                    selectionBox.Items.Add(GetToastSelectionBoxItem(i.ToString(), selectionBoxField.Items[i]));
                }
            }
            return selectionBox;
        }
        /// <summary>
        /// Convert protoUI type to ToastContent Selection Box Item that is accepted for toast
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        /// <exception cref="ControlBuilderException"></exception>
        private ToastSelectionBoxItem GetToastSelectionBoxItem(string id, string content)
        {
            // An empty id throws ControlBuilderException; otherwise the id and content go
            // unchanged into the toolkit item.
            if (string.IsNullOrEmpty(id))
            {
                throw new ControlBuilderException("Id is mandatory field for selection box item to identify it");
            }
            return new ToastSelectionBoxItem(id, content);
        }
    }
}
