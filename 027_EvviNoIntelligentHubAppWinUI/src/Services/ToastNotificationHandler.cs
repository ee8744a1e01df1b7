using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Windows.UI.Notifications;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Handles creating toast notifications
    /// </summary>
    public class ToastNotificationHandler : IToastNotificationHandler, IDisposable
    {
        /// <summary>
        /// All toasts from this handler share this group, which lets the constructor clear
        /// leftovers from an earlier run.
        /// </summary>
        private const string GroupId = "NotificationToast";
        private const string ToastNotificationElementName = "text";
        private bool isDisposed = false;

        /// <summary>
        /// Represents debug, information, warning, and error messages that can be tracked.
        /// </summary>
        public ILogger<ToastNotificationHandler> Logger { get; }

        /// <summary>
        /// Presents a generic ui window.
        /// </summary>
        public IHubToastNotificationService HubToastNotificationService { get; }

        /// <summary>
        /// Notifications handler.
        /// </summary>
        public IToastNotificationBuilder NotificationBuilder { get; }

        /// <summary>
        /// Validation happens before assignment, so a null dependency fails construction and the
        /// group is never removed.
        /// </summary>
        public ToastNotificationHandler(ILogger<ToastNotificationHandler> logger,
                                        IHubToastNotificationService hubToastNotificationService,
                                        IToastNotificationBuilder notificationBuilder)
        {
            // Validate paramateres
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubToastNotificationService, nameof(hubToastNotificationService));
            Validator.ValidateObject(notificationBuilder, nameof(notificationBuilder));

            // Initialize
            Logger = logger;
            HubToastNotificationService = hubToastNotificationService;
            NotificationBuilder = notificationBuilder;

            // Ensure clean state
            HubToastNotificationService.RemoveToastNotificationGroup(GroupId);
        }

        /// <summary>
        /// If the content cannot be parsed or has no text element, the toast is still shown with an
        /// empty message.
        /// </summary>
        public void ProcessNotification(string notificationContent)
        {
            // Get the Message from the notification
            string message = GetXmlElementValue(notificationContent, ToastNotificationElementName);

            // Prepare the tostification.
            var parameters = new ToastParameters
            {
                GroupId = GroupId,
                Tag = DateTime.Now.GetHashCode().ToString()
            };


            // Tag comes from the current time's hash, so toasts shown in the same tick can share a
            // tag.
            ToastNotification notification = NotificationBuilder.BuildToastNotification(
                        toastParameters: parameters,
                        toastHeader: null,
                        toastBody: new List<string>() { message },
                        toastActivationType: ToastActivationType.Foreground);

            // Display the toast notification
            HubToastNotificationService.ShowToastNotification(notification);
        }

        /// <summary>
        /// Nothing is released here; the flag only makes repeated calls harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        // Extracts the specific Xml element based on the element made
        private string GetXmlElementValue(string xmlContent, string elementName)
        {
            string value = string.Empty;
            try
            {
                // Parse the specified content
                XElement root = XDocument.Parse(xmlContent).Root;

                // Get the element based on the elementName passed
                foreach (var item in root.DescendantNodes()
                         .OfType<XElement>()
                         .Where(entry => entry.Name.ToString().Equals(elementName, StringComparison.OrdinalIgnoreCase)))
                {
                    // With several matching elements the last one wins, because the loop keeps
                    // overwriting the value.
                    value = item.Value;
                }
            }
            catch (Exception e)
            {
                // The null-conditional matters only in theory, since the constructor rejects a
                // null logger.
                Logger?.LogError(e, nameof(GetXmlElementValue));
            }
            return value;
        }
    }
}
