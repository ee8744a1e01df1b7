/*
 * Downloads notification attachments and opens downloaded files, both inside the folder named by
 * AppSettings.NotificationAttachmentsDir. Each method passes its call straight on to the download
 * or launcher service. The folder setting is read at call time rather than stored, so a download
 * and a later launch with the same filename point at the same file as long as the setting has not
 * changed in between.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using EvviNo.Hub.Sdk.Validation;
using System.Threading;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Provides attachment downloading capabilities.
    /// </summary>
    public class AttachmentService : IAttachmentService
    {
        public AttachmentService(
            ILogger<AttachmentService> logger,
            IAppSettings appSettings,
            IDownloadService downloadService,
            ILauncherService launcherService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(downloadService, nameof(downloadService));
            Validator.ValidateObject(launcherService, nameof(launcherService));

            this.logger = logger;
            AppSettings = appSettings;
            DownloadService = downloadService;
            LauncherService = launcherService;
        }

        private ILogger<AttachmentService> logger { get; }

        private IAppSettings AppSettings { get; }

        private IDownloadService DownloadService { get; }

        private ILauncherService LauncherService { get; }

        /// <summary>
        /// Returns whatever string DownloadService.DownloadAsync produces. The cancellation token
        /// is passed through unchanged, so cancellation takes effect only as far as that service
        /// observes it.
        /// </summary>
        public async Task<string> DownloadAttachment(string filename, string downloadUrl, CancellationToken cancellationToken)
        {
            return await DownloadService.DownloadAsync(filename, downloadUrl, AppSettings.NotificationAttachmentsDir, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The filename is resolved against the attachments folder, the same one DownloadAttachment
        /// saves into.
        /// </summary>
        public async Task LaunchAttachmentFile(string filename)
        {
            await LauncherService.LaunchFileAsync(filename, AppSettings.NotificationAttachmentsDir).ConfigureAwait(false);
        }
    }
}
