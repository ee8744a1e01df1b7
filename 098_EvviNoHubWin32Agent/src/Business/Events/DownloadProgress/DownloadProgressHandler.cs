/*
 * Turns download progress reports into console device events. Succeeded and Failed reports are
 * published at once. Downloading reports are kept in a single field, where each new report
 * replaces the last, and a one-shot timer five minutes ahead publishes whichever report is newest
 * when it fires, so in-progress events go out at most once per timer cycle. Targeted system
 * updates are sent as a structured device event log named by their KB article, and applications as
 * an ApplicationDownload event named by the app. The pending report and the subscribed flag are
 * shared between HandleDownloadProgress and the timer callback.
 */
using System;
using System.Threading.Tasks;

using LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Handlers;

using Core.Provider;

using static EvviNo.Hub.Common.Enums.DeviceEventTypes;
using static EvviNo.Hub.HubApi.Apps.DeploymentResourceType;
using static EvviNo.Hub.HubApi.Apps.DownloadState;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Business.Events.DownloadProgress
{
    public class DownloadProgressHandler : IDownloadProgressHandler
    {
        private readonly IDeviceEventsPublisherToConsole deviceEventsPublisher;
        private readonly IApplicationHelper applicationHelper;
        private readonly IUserMapProvider userMapProvider;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHandleCommunication communicationHandler;
        private readonly ITimerTask timerTask;

        /// <summary>
        /// Holds only the newest Downloading report. It is cleared when a Succeeded or Failed
        /// report arrives or when the timer publishes it. It is one field for all product codes, so
        /// a report for one product replaces a pending report for another.
        /// </summary>
        private EvviNo.Hub.HubApi.Apps.DownloadProgress? appDownloadProgress;

        /// <summary>
        /// Set when the five-minute timer is scheduled and cleared at the start of its callback, so
        /// at most one in-progress timer is pending at a time.
        /// </summary>
        private bool isSubscribedToDownloadProgress;

        public DownloadProgressHandler(
            IDeviceEventsPublisherToConsole deviceEventsPublisher,
            IApplicationHelper applicationHelper,
            IUserMapProvider userMapProvider,
            IUnifiedHandler unifiedHandler,
            IHandleCommunication communicationHandler,
            ITimerTask timerTask)
        {
            // Only these two dependencies are null-checked; the other four are stored unchecked.
            Enforce.NotNull(deviceEventsPublisher, nameof(deviceEventsPublisher));
            Enforce.NotNull(applicationHelper, nameof(applicationHelper));

            this.deviceEventsPublisher = deviceEventsPublisher;
            this.applicationHelper = applicationHelper;
            this.userMapProvider = userMapProvider;
            this.unifiedHandler = unifiedHandler;
            this.communicationHandler = communicationHandler;
            this.timerTask = timerTask;
        }

        public async Task HandleDownloadProgress(EvviNo.Hub.HubApi.Apps.DownloadProgress? downloadProgress)
        {
            // Because && binds tighter than ||, a report is dropped if it is null, has an empty
            // product code, or is in any state other than Succeeded, Failed or Downloading.
            if (downloadProgress == null || string.IsNullOrEmpty(downloadProgress.ProductCode) ||
                downloadProgress.State != Succeeded && downloadProgress.State != Failed &&
                downloadProgress.State != Downloading)
            {
                return;
            }

            if (downloadProgress.State == Succeeded || downloadProgress.State == Failed)
            {
                // The final state is published before the pending report is cleared. Clearing it
                // means a timer that is already scheduled finds null and publishes no stale
                // in-progress event.
                await PublishDownloadSuccessFailAsync(downloadProgress).ConfigureAwait(false);
                appDownloadProgress = null;
                return;
            }

            // Storing the report again while a timer is pending only replaces the value. For
            // example, reports at minute 0, 2 and 4 produce one event at about minute 5, carrying
            // the minute-4 figures.
            appDownloadProgress = downloadProgress;
            if (!isSubscribedToDownloadProgress)
            {
                timerTask.SubscribeAsyncFromTime(EventKey.DownloadProgress,
                    DateTime.Now.AddMinutes(5), 0, Recurrence.Once, PublishDownloadInProgressAsync);
                isSubscribedToDownloadProgress = true;
            }
        }

        private async Task PublishDownloadInProgressAsync()
        {
            // The flag is reset before anything else, so a Downloading report that arrives while
            // this callback awaits schedules a fresh timer.
            isSubscribedToDownloadProgress = false;

            if (appDownloadProgress != null)
            {
                // The report is copied and the field cleared before any await, so a report
                // arriving during the name lookup is kept for the next cycle instead of being
                // lost.
                var downloadProgress = appDownloadProgress;
                appDownloadProgress = null;
                var resourceDisplayName = await GetResourceDisplayNameAsync(downloadProgress).ConfigureAwait(false);
                var eventResourceName = downloadProgress.ResourceType == TargetedSystemUpdate
                    ? "KB Number"
                    : "Application Name";
                // This is float arithmetic. For example, 50,000,000 of 200,000,000 bytes gives 25,
                // printed as 25.00%. A zero total is reported as 0 rather than dividing by zero.
                var percentComplete = downloadProgress.BytesTotal == 0
                    ? 0
                    : downloadProgress.BytesTransferred * 100f / downloadProgress.BytesTotal;
                // N0 prints the byte counts with group separators. A null Source leaves the URL
                // lines empty.
                var eventDetails = $"{eventResourceName}: {resourceDisplayName}\n"
                                   + $"Download State: {downloadProgress.State}\n"
                                   + $"Transferred Bytes / Total Bytes: ({percentComplete:F2}%) - {downloadProgress.BytesTransferred:N0}/{downloadProgress.BytesTotal:N0}\n"
                                   + $"Url Type: {downloadProgress.Source?.Type}\n"
                                   + $"Url: {downloadProgress.Source?.Url}";
                if (downloadProgress.ResourceType == TargetedSystemUpdate)
                {
                    await PublishTargetedSystemUpdateEventLogAsync(eventDetails, SupportedEventSeverity.INFO)
                        .ConfigureAwait(false);
                    return;
                }

                await deviceEventsPublisher.PublishEventAsync(ApplicationDownload, eventDetails).ConfigureAwait(false);
            }
        }

        private async Task PublishDownloadSuccessFailAsync(EvviNo.Hub.HubApi.Apps.DownloadProgress downloadProgress)
        {
            var resourceDisplayName = await GetResourceDisplayNameAsync(downloadProgress).ConfigureAwait(false);
            var eventResourceName = downloadProgress.ResourceType == TargetedSystemUpdate
                ? "KB Number"
                : "Application Name";
            var eventDetails = $"{eventResourceName}: {resourceDisplayName}\n"
                               + $"Download State: {downloadProgress.State}\n"
                               + $"Url Type: {downloadProgress.Source?.Type}\n"
                               + $"Url: {downloadProgress.Source?.Url}";
            // INFO stays the severity for Failed reports with no error message. Only a Failed
            // report with a non-empty message gets the message appended and ERROR severity. The
            // application path does not pass a severity at all.
            var eventSeverity = SupportedEventSeverity.INFO;
            if (downloadProgress.State == Failed && !string.IsNullOrEmpty(downloadProgress.DownloadErrorMessage))
            {
                eventDetails += $"\nDownload Error Message: {downloadProgress.DownloadErrorMessage}";
                eventSeverity = SupportedEventSeverity.ERROR;
            }

            if (downloadProgress.ResourceType == TargetedSystemUpdate)
            {
                await PublishTargetedSystemUpdateEventLogAsync(eventDetails, eventSeverity).ConfigureAwait(false);
                return;
            }

            await deviceEventsPublisher.PublishEventAsync(ApplicationDownload, eventDetails).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the formatted details in a device event log for the current device UUID. The text
        /// goes in as the new value of a single TargetedSystemUpdate attribute, with an empty old
        /// value.
        /// </summary>
        private async Task PublishTargetedSystemUpdateEventLogAsync(
            string eventDetails,
            SupportedEventSeverity severity)
        {
            var deviceUuid = await unifiedHandler.FetchDeviceUuidAsync().ConfigureAwait(false);
            var eventLog = DeviceEventLogHelper.CreateDeviceEventLog(
                severity,
                SupportedEventCategoryGroup.SoftwareMgmt,
                SupportedEventAction.TargetedSystemUpdateDownloadStatus,
                "Targeted System Update Download",
                "Targeted System Update Download",
                deviceUuid,
                null,
                [
                    new()
                    {
                        AttributeName = "TargetedSystemUpdate",
                        OldValue = string.Empty,
                        NewValue = eventDetails
                    }
                ]);
            await deviceEventsPublisher.PublishEventAsync([eventLog])
                .ConfigureAwait(false);
        }

        private async Task<string?> GetResourceDisplayNameAsync(EvviNo.Hub.HubApi.Apps.DownloadProgress downloadProgress)
        {
            if (downloadProgress.ResourceType == TargetedSystemUpdate)
            {
                // The lookup key is the product code in upper case with its braces trimmed; for
                // example "{ab12}" becomes "AB12". A missing record gives null, which interpolates
                // as an empty name.
                var targetedSystemUpdateData = await communicationHandler
                    .GetDataAsync<TargetedSystemUpdateData>(
                        "TargetedSystemUpdates",
                        downloadProgress.ProductCode.ToUpperInvariant().Trim(
                            ['{', '}']))
                    .ConfigureAwait(false);
                return targetedSystemUpdateData?.ArticleId;
            }

            // Application names are looked up with the active user's SID, so the app can be found
            // as either a user app or a system app.
            var activeUserSid = await userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);
            var applicationData = await applicationHelper
                .GetUserOrSystemApplicationAsync(downloadProgress.ProductCode, activeUserSid)
                .ConfigureAwait(false);
            return applicationData?.Name;
        }
    }
}
