/*
 * Turns toast descriptions in several forms into Windows ToastNotification objects. The accepted
 * forms are toolkit visual children with optional launch, logo and actions; a ready XmlDocument; a
 * ToastContent, with or without notification data; a header with body lines; or a raw XML string.
 * Overloads that take toolkit content serialize it with GetContent and load it into a Windows
 * XmlDocument, because ToastNotification is built from XML. Each overload then copies Tag, Group,
 * SuppressPopup and ExpirationTime from ToastParameters. Any exception is rethrown as
 * ControlBuilderException carrying only the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    public class ToastNotificationBuilder : IToastNotificationBuilder
    {
        /// <summary>
        /// Generate toast from toast content
        /// </summary>
        /// <param name="toastParameters">toast notification parameter</param>
        /// <param name="visualChildren">visual content that need to be showed for notification with in children</param>
        /// <param name="launch">launch arguments for notification</param>
        /// <param name="overrideAppLogoPath">Override app logo to some other logo</param>
        /// <returns></returns>
        public ToastNotification BuildToastNotification(ToastParameters toastParameters, IEnumerable<IToastBindingGenericChild> visualChildren, string launch = null, ToastGenericAppLogo overrideAppLogoPath = null,ToastActionsCustom customAction = null)
        {
            try
            {
                ToastContent toastContent = new ToastContent();
                // A null launch leaves the toast without launch arguments, but an empty string is
                // still assigned here, unlike the header-and-body overload, which skips empty
                // launch values.
                if (launch != null)
                {
                    toastContent.Launch = launch;
                }
                ToastVisual toastVisual = new ToastVisual();
                ToastBindingGeneric toastBindingGeneric = new ToastBindingGeneric();
                // A null children sequence gives a toast with no visual children instead of
                // failing; otherwise children are added in sequence order.
                if (visualChildren != null)
                {
                    visualChildren.ToList().ForEach(obj => toastBindingGeneric.Children.Add(obj));
                }
                toastVisual.BindingGeneric = toastBindingGeneric;
                // Setting the logo after BindingGeneric was assigned still takes effect, because
                // toastVisual refers to this same toastBindingGeneric object.
                if (overrideAppLogoPath != null)
                {
                    toastBindingGeneric.AppLogoOverride = overrideAppLogoPath;
                }

                toastContent.Visual = toastVisual;
                // Assigned even when null, in which case the toast has no custom actions.
                toastContent.Actions = customAction;

                XmlDocument xmlDocument = new XmlDocument();
                // GetContent produces the toast XML as a string, and it has to be loaded into a
                // Windows XmlDocument because the ToastNotification constructor takes that type.
                xmlDocument.LoadXml(toastContent.GetContent());
                ToastNotification toastNotification = new ToastNotification(xmlDocument);
                // A null toastParameters fails here, after the XML has been built, and ends up as
                // ControlBuilderException like any other error in the try block.
                toastNotification.Tag = toastParameters.Tag;
                toastNotification.Group = toastParameters.GroupId;
                toastNotification.SuppressPopup = toastParameters.SuppressPopup;
                toastNotification.ExpirationTime = toastParameters.ExpirationTime;
                return toastNotification;
            }
            catch (Exception ex)
            {
                // Only the message text passes into the new exception, so callers need to catch
                // just ControlBuilderException, whatever the underlying cause.
                throw new ControlBuilderException($"can't create notification {ex.Message}");
            }
        }


        /// <summary>
        /// Generate toast with toast template xmldocumnets
        /// </summary>
        /// <param name="toastParameters"></param>
        /// <param name="templateXml"></param>
        /// <returns></returns>
        /// <exception cref="ControlBuilderException"></exception>
        public ToastNotification BuildToastNotification(ToastParameters toastParameters, XmlDocument templateXml)
        {
            try
            {
                // The caller's XmlDocument is passed unchanged to the ToastNotification
                // constructor, with no toolkit serialization step.
                ToastNotification toastNotification = new ToastNotification(templateXml);
                toastNotification.Tag = toastParameters.Tag;
                toastNotification.Group = toastParameters.GroupId;
                toastNotification.SuppressPopup = toastParameters.SuppressPopup;
                toastNotification.ExpirationTime = toastParameters.ExpirationTime;
                return toastNotification;
            }
            catch (Exception ex)
            {
                throw new ControlBuilderException($"can't create notification {ex.Message}");
            }
        }

        /// <summary>
        /// Generate toast from toast content
        /// </summary>
        /// <param name="toastParameters">toast notification parameter</param>
        /// <param name="toastContent"></param>
        /// <returns></returns>
        public ToastNotification BuildToastNotification(ToastParameters toastParameters, ToastContent toastContent)
        {
            try
            {
                // Same serialization as the first overload, but the caller supplies the whole
                // ToastContent, including any launch, actions and activation type.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(toastContent.GetContent());
                ToastNotification toastNotification = new ToastNotification(xmlDocument);
                toastNotification.Tag = toastParameters.Tag;
                toastNotification.Group = toastParameters.GroupId;
                toastNotification.SuppressPopup = toastParameters.SuppressPopup;
                toastNotification.ExpirationTime = toastParameters.ExpirationTime;
                return toastNotification;
            }
            catch (Exception ex)
            {
                throw new ControlBuilderException($"can't create notification {ex.Message}");
            }
        }

        /// <summary>
        /// Generate toast from toast content
        /// </summary>
        /// <param name="toastParameters">toast notification parameter</param>
        /// <param name="toastHeader">Toast header in separate string</param>
        /// <param name="toastBody">Toast body as a list of string</param>
        /// <param name="launch">launch arguments for notification</param>
        /// <param name="overrideAppLogoPath">Override app logo to some other logo</param>
        /// <param name="toastActivationType">launch action type</param>
        /// <returns></returns>
        public ToastNotification BuildToastNotification(ToastParameters toastParameters, string toastHeader, IEnumerable<string> toastBody, string launch = null, ToastGenericAppLogo overrideAppLogoPath = null,
            ToastActivationType toastActivationType = ToastActivationType.Background)
        {
            try
            {
                ToastBindingGeneric toastBindingGeneric = new ToastBindingGeneric();
                // The header becomes a TitleSubtle text line only when it is non-empty, and
                // because it is added first it always appears above the body lines.
                if (!string.IsNullOrEmpty(toastHeader))
                {
                    toastBindingGeneric.Children.Add(new AdaptiveText()
                    {
                        Text = new BindableString(toastHeader),
                        HintStyle = AdaptiveTextStyle.TitleSubtle
                    });
                }
                // Each body string becomes its own Base-style text line, in order. A null
                // toastBody throws from ToList and surfaces as ControlBuilderException.
                toastBody.ToList().ForEach(obj => toastBindingGeneric.Children.Add(new AdaptiveText()
                {
                    Text = obj,
                    HintStyle = AdaptiveTextStyle.Base,
                }));

                if (overrideAppLogoPath != null)
                {
                    toastBindingGeneric.AppLogoOverride = overrideAppLogoPath;
                }

                ToastVisual toastvisual = new ToastVisual()
                {
                    BindingGeneric = toastBindingGeneric
                };
                ToastContent toastContent = new ToastContent();
                toastContent.Visual = toastvisual;
                // The activation type defaults to Background here, whereas the other overloads
                // that build content leave the toolkit's own default.
                toastContent.ActivationType = toastActivationType;
                // Both null and empty launch strings are skipped in this overload.
                if (!string.IsNullOrEmpty(launch))
                {
                    toastContent.Launch = launch;
                }
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(toastContent.GetContent());
                ToastNotification toasttoastNotification = new ToastNotification(xmlDocument);
                toasttoastNotification.Tag = toastParameters.Tag;
                toasttoastNotification.Group = toastParameters.GroupId;
                toasttoastNotification.SuppressPopup = toastParameters.SuppressPopup;
                toasttoastNotification.ExpirationTime = toastParameters.ExpirationTime;
                return toasttoastNotification;
            }
            catch (Exception ex)
            {
                throw new ControlBuilderException($"can't create notification {ex.Message}");
            }
        }

        /// <summary>
        /// Generate toast from toast content
        /// </summary>
        /// <param name="toastParameters">toast notification parameter</param>
        /// <param name="toastContent"></param>
        /// <returns></returns>
        public ToastNotification BuildToastNotification(ToastParameters toastParameters,
            ToastContent toastContent, IDictionary<string,string> data, uint? sequenceNumber = null, bool expiresOnReboot = false)
        {
            try
            {
                // The data dictionary supplies values for binding names used in the content, such
                // as the names the visual controls builder records for text and progress bars.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(toastContent.GetContent());
                NotificationData notificationData;
                // The sequence number is passed on only when the caller gives one; otherwise
                // NotificationData is built from the values alone.
                if (sequenceNumber.HasValue)
                {
                    notificationData = new NotificationData(data,sequenceNumber.Value);
                }
                else
                {
                    notificationData = new NotificationData(data);
                }
                
                ToastNotification toastNotification = new ToastNotification(xmlDocument);
                toastNotification.Tag = toastParameters.Tag;
                toastNotification.Group = toastParameters.GroupId;
                toastNotification.SuppressPopup = toastParameters.SuppressPopup;
                toastNotification.ExpirationTime = toastParameters.ExpirationTime;
                toastNotification.Data = notificationData;
                // With the default of false, the toast is not removed on reboot unless the caller
                // asks for it.
                toastNotification.ExpiresOnReboot = expiresOnReboot;
                return toastNotification;
            }
            catch (Exception ex)
            {
                throw new ControlBuilderException($"can't create notification {ex.Message}");
            }
        }

        /// <summary>
        /// Generate toast with template
        /// </summary>
        /// <param name="toastParameters"></param>
        /// <param name="templateString"></param>
        /// <returns></returns>
        /// <exception cref="ControlBuilderException"></exception>
        public ToastNotification BuildToastNotification(ToastParameters toastParameters, string templateString)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // Malformed XML throws from LoadXml and is rethrown as ControlBuilderException,
                // like the other failures.
                xmlDocument.LoadXml(templateString);
                ToastNotification toastNotification = new ToastNotification(xmlDocument);
                toastNotification.Tag = toastParameters.Tag;
                toastNotification.Group = toastParameters.GroupId;
                toastNotification.SuppressPopup = toastParameters.SuppressPopup;
                toastNotification.ExpirationTime = toastParameters.ExpirationTime;

                return toastNotification;
            }
            catch (Exception ex)
            {
                throw new ControlBuilderException($"can't create notification {ex.Message}");
            }
        }
    }
}
