/*
 * Converts hub visual field messages into toolkit toast elements: text blocks, images and progress
 * bars. BuildControl picks the converter from the field's oneof case. Text and progress bar values
 * are not written directly. Each becomes a bindable placeholder named from the field Id and a
 * property name, and its initial value is recorded in bindableStrings under that binding name, so
 * the values can be supplied as notification data. Images get their values directly. Hub enum
 * values map to toolkit hints by matching names.
 */
using System;
using System.Globalization;
using Microsoft.Toolkit.Uwp.Notifications;
using HubToastNotification = EvviNo.Hub.HubApi.HubToastNotification;

namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    /// <summary>
    /// Build toast control as per the type passed
    /// set the binding names
    /// Set default values in binding string
    /// inject default value in dictionary that will be used for binding values in toast template
    /// </summary>
    public class VisualControlsBuilder : ControlsBuilder<HubToastNotification.VisualField, IToastBindingGenericChild>
    {
        public override IToastBindingGenericChild BuildControl(HubToastNotification.VisualField hubControl)
        {
            HubToastNotification.VisualField hubToastField = hubControl;
            // TextBlock, Image and ProgressBar are handled; any other case, including an unset
            // field, throws ControlBuilderException.
            switch (hubToastField.FieldTypeCase)
            {
                case HubToastNotification.VisualField.FieldTypeOneofCase.TextBlock:
                    return BuildAdaptiveText(hubToastField.TextBlock);
                case HubToastNotification.VisualField.FieldTypeOneofCase.Image:
                    return BuildAdaptiveImage(hubToastField.Image);
                case HubToastNotification.VisualField.FieldTypeOneofCase.ProgressBar:
                    return BuildAdaptiveProgressBar(hubToastField.ProgressBar);
                default:
                    throw new ControlBuilderException($"control builder not written for {hubToastField.FieldTypeCase}");
            }
        }

        /// <summary>
        /// Convert protoUI type to ToastContent text that is accepted for toast text
        /// </summary>
        /// <param name="textBlock"></param>
        /// <returns></returns>
        private AdaptiveText BuildAdaptiveText(HubToastNotification.TextBlock textBlock)
        {
            var adaptiveText = new AdaptiveText();
            // The element holds only a placeholder built from the Id and the property name Text.
            // The actual text is stored in bindableStrings under the same binding name, so what is
            // shown comes from the data bound under that name.
            BindableString bindableString = textBlock.Id.GetBindableString("Text");
            adaptiveText.Text = bindableString;
            bindableStrings.Add(bindableString.BindingName, textBlock.Text);
            // Hub enums map to toolkit enums by name: if the hub value's name fails TryParse, the
            // hint is left unset rather than the build failing. The same rule applies to TextStyle
            // below.
            if (Enum.TryParse(textBlock.TextAlignment.ToString(), out AdaptiveTextAlign adaptiveTextAlign))
            {
                adaptiveText.HintAlign = adaptiveTextAlign;
            }
            if (!string.IsNullOrEmpty(textBlock.Language))
            {
                adaptiveText.Language = textBlock.Language;
            }
            // Zero counts as unset, so MaxLines or MinLines of 0 leave the toolkit defaults in
            // place.
            if (textBlock.MaxLines != default)
            {
                adaptiveText.HintMaxLines = textBlock.MaxLines;
            }
            if (textBlock.MinLines != default)
            {
                adaptiveText.HintMinLines = textBlock.MinLines;
            }
            // Only true is copied; false leaves HintWrap unset rather than explicitly false.
            if (textBlock.WrapText)
            {
                adaptiveText.HintWrap = textBlock.WrapText;
            }
            if (Enum.TryParse(textBlock.TextStyle.ToString(), out AdaptiveTextStyle adaptiveTextStyle))
            {
                adaptiveText.HintStyle = adaptiveTextStyle;
            }
            return adaptiveText;
        }

        /// <summary>
        /// Convert protoUI type to ToastContent image elements that is accepted for toast image.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private AdaptiveImage BuildAdaptiveImage(HubToastNotification.Image image)
        {
            var adaptiveImage = new AdaptiveImage();
            // Source and AlternateText are copied only when non-empty, and none of the image
            // properties use bindings.
            if (!string.IsNullOrEmpty(image.Source))
            {
                adaptiveImage.Source = image.Source;
            }
            if (!string.IsNullOrEmpty(image.AlternateText))
            {
                adaptiveImage.AlternateText = image.AlternateText;
            }
            // Alignment and crop use the same name-based enum mapping as text, leaving the hint
            // unset when no name matches.
            if (Enum.TryParse(image.ImageAlignment.ToString(), out AdaptiveImageAlign adaptiveImageAlign))
            {
                adaptiveImage.HintAlign = adaptiveImageAlign;
            }
            if (image.RemoveMargin)
            {
                adaptiveImage.HintRemoveMargin = image.RemoveMargin;
            }
            if (Enum.TryParse(image.ImageCrop.ToString(), out AdaptiveImageCrop adaptiveImageCrop))
            {
                adaptiveImage.HintCrop = adaptiveImageCrop;
            }
            return adaptiveImage;
        }

        /// <summary>
        /// Convert protoUI type to ToastContent Progress bar changer elements that is accepted for toast.
        /// </summary>
        /// <param name="progressBarField"></param>
        /// <returns></returns>
        private AdaptiveProgressBar BuildAdaptiveProgressBar(HubToastNotification.ProgressBar progressBarField)
        {
            var progressBar = new AdaptiveProgressBar();
            string bindingPropertyName = "Value";
            BindableProgressBarValue bindableValue = progressBarField.Id.GetBindableProgressBarValue(bindingPropertyName);
            // A Value of -1 means indeterminate. The bar's Value is set directly to the toolkit's
            // Indeterminate, and bindableValue is not attached to the bar. The binding entry
            // stores the literal text AdaptiveProgressBarValue.Indeterminate instead of a number.
            if(progressBarField.Value == -1)
            {
                bindableStrings.Add(bindableValue.BindingName, "AdaptiveProgressBarValue.Indeterminate");
                progressBar.Value = AdaptiveProgressBarValue.Indeterminate;
            }
            else
            {
                // Other values are treated as percentages and scaled to the 0 to 1 range. The
                // invariant culture keeps a dot as the decimal separator, so 45 becomes 0.45 and
                // 100 becomes 1.
                string progressBarValue = Convert.ToString(((double)progressBarField.Value) / 100, CultureInfo.InvariantCulture);
                bindableStrings.Add(bindableValue.BindingName, progressBarValue);
                progressBar.Value = bindableValue;
            }

            // Title and Status are always bound and recorded, even when empty, unlike ValueString
            // below.
            BindableString titleBindableString = progressBarField.Id.GetBindableString("Title");
            bindableStrings.Add(titleBindableString.BindingName, progressBarField.Title);
            progressBar.Title = titleBindableString;

            BindableString statusBindablestring = progressBarField.Id.GetBindableString("Status");
            bindableStrings.Add(statusBindablestring.BindingName, progressBarField.Status);
            progressBar.Status = statusBindablestring;

            // ValueString is bound and recorded only when it is non-empty; otherwise
            // ValueStringOverride stays unset.
            if (!string.IsNullOrEmpty(progressBarField.ValueString))
            {
                bindingPropertyName = "ValueString";

                BindableString valueStringBindableString = progressBarField.Id.GetBindableString(bindingPropertyName);
                bindableStrings.Add(valueStringBindableString.BindingName, progressBarField.ValueString);
                progressBar.ValueStringOverride = valueStringBindableString;
            }
            return progressBar;
        }
    }
}
