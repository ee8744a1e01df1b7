/*
 * Turns raw push notifications into toast notifications. The constructor clears the toasts already
 * shown under the NotificationToast group. ProcessNotification builds a foreground-activated toast
 * that carries the message as its only text line and shows it in that group, skipping silent
 * notifications. Errors while building or showing are logged and swallowed, so callers never
 * receive an exception from processing.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices;
using EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using Windows.UI.Notifications;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// GreenBoxRawNotificationHandler
    /// </summary>
    public class GreenBoxRawNotificationHandler : IRawNotificationHandler, IDisposable
    {
        /// <summary>
        /// GroupId
        /// </summary>
        private const string ToastGroup = "NotificationToast";

        /// <summary>
        /// disposedValue
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="GreenBoxRawNotificationHandler" /> class.
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="hubToastNotificationService">hubToastNotificationService</param>
        /// <param name="notificationBuilder">notificationBuilder</param>
        public GreenBoxRawNotificationHandler(ILogger<GreenBoxRawNotificationHandler> logger, IHubToastNotificationService hubToastNotificationService, IToastNotificationBuilder notificationBuilder)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubToastNotificationService, nameof(hubToastNotificationService));
            Validator.ValidateObject(notificationBuilder, nameof(notificationBuilder));
            Logger = logger;
            HubToastNotificationService = hubToastNotificationService;
            NotificationBuilder = notificationBuilder;

            // Clears every toast already shown under this group id before the handler starts
            // adding new ones to it.
            HubToastNotificationService.RemoveToastNotificationGroup(ToastGroup);
        }

        /// <summary>
        /// Logger
        /// </summary>
        public ILogger<GreenBoxRawNotificationHandler> Logger { get; }

        /// <summary>
        /// HubToastNotificationService
        /// </summary>
        public IHubToastNotificationService HubToastNotificationService { get; }

        /// <summary>
        /// NotificationBuilder
        /// </summary>
        public IToastNotificationBuilder NotificationBuilder { get; }


        /// <summary>
        /// ProcessNotification
        /// </summary>
        /// <param name="rawNotification">rawNotification</param>
        public void ProcessNotification(RawNotification rawNotification)
        {
            try
            {
                if (!rawNotification.Silent)
                {
                    // The tag is the hash code of the current local time written as decimal text;
                    // together with GroupId it names the toast within the group, so toasts created
                    // at different times normally get different tags.
                    var parameters = new ToastParameters()
                    {
                        GroupId = ToastGroup,
                        Tag = DateTime.Now.GetHashCode().ToString(),
                    };

                    // Only the message list is supplied as content; the other content arguments
                    // are passed as null.
                    var toast = this.NotificationBuilder.BuildToastNotification(parameters, null, new List<string> { rawNotification.Message }, null, null, Microsoft.Toolkit.Uwp.Notifications.ToastActivationType.Foreground);

                    HubToastNotificationService.ShowToastNotification(toast);
                }
            }
            catch (Exception e)
            {
                // The exception is logged under the method name and not rethrown, so one bad
                // notification, including a null one, stops here.
                this.Logger.LogError(e, nameof(ProcessNotification));
            }
        }


        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released here; the method only records the first call, and later calls
            // change nothing.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }


        #region IDisposable Members
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(disposing: true);
            // Follows the standard dispose pattern, although the class declares no finalizer.
            GC.SuppressFinalize(this);
        }
        #endregion  IDisposable Members
    }
}
