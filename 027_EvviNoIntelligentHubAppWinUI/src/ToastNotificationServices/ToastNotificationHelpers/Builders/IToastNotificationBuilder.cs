/*
 * Declares one contract for turning several kinds of input into a Windows ToastNotification: loose
 * visual children, an XML template or template string, toolkit ToastContent, or a header with body
 * lines. Every overload takes ToastParameters first.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System.Collections.Generic;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;


namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    public interface IToastNotificationBuilder
    {
        /// <summary>
        /// Launch argument, app-logo override and custom actions are optional and default to null.
        /// </summary>
        ToastNotification BuildToastNotification(ToastParameters toastParameters, IEnumerable<IToastBindingGenericChild> visualChildren, string launch = null, ToastGenericAppLogo overrideAppLogoPath = null, ToastActionsCustom customAction = null);
        ToastNotification BuildToastNotification(ToastParameters toastParameters, XmlDocument templateXml);
        ToastNotification BuildToastNotification(ToastParameters toastParameters, ToastContent toastContent);
        /// <summary>
        /// Sequence number defaults to null and expiresOnReboot to false when omitted.
        /// </summary>
        ToastNotification BuildToastNotification(ToastParameters toastParameters, ToastContent toastContent, IDictionary<string, string> data, uint? sequenceNumber = null, bool expiresOnReboot = false);
        /// <summary>
        /// Activation type defaults to Background unless the caller passes another.
        /// </summary>
        ToastNotification BuildToastNotification(ToastParameters toastParameters, string toastHeader, IEnumerable<string> toastBody, string launch = null, ToastGenericAppLogo overrideAppLogoPath = null, ToastActivationType toastActivationType = ToastActivationType.Background);
        ToastNotification BuildToastNotification(ToastParameters toastParameters, string templateString);
    }
}
