/*
 * Keeps an in-memory list of web link bookmarks that a background timer refreshes from the
 * bookmark API. Start creates the timer only when the tenant customization enables personal
 * bookmarks. Each tick calls RefreshWebLinkBookmarkAsync, which replaces the cached list on
 * success, or keeps the old list and sends a server error event plus an info bar message on
 * failure. FetchWebLinkBookmarkData returns whatever list is cached at that moment.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;

using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;

using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Bookmark Monitor.
    /// </summary>
    public class WebLinkBookmarkMonitor : BackgroundMonitor, IWebLinkBookmarkMonitor
    {
        private readonly ILogger<WebLinkBookmarkMonitor> logger;
        private readonly IWebLinkBookmarkApi webLinkBookmarkApi;
        private readonly IAppSettings appSettings;

        /// <summary>
        /// Starts empty, so readers get an empty list rather than null before the first refresh
        /// succeeds; a refresh may still store a null Bookmarks value from the response.
        /// </summary>
        private IList<Bookmark> WeblinkBookmarks { get; set; } = new List<Bookmark>();

        /// <summary>
        /// Allows one refresh at a time, so a timer tick and an outside call cannot interleave
        /// their fetch and assignment.
        /// </summary>
        private SemaphoreSlim RefreshSemaphore { get; } = new SemaphoreSlim(1, 1);

        private IResourceLoader resourceLoader { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebLinkBookmarkMonitor"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="webLinkBookmarkApi">The Weblink Bookmark api.</param>
        /// <param name="messenger">The messenger instance.</param>
        /// <param name="appSettings">The App Settings.</param>
        /// <param name="resourceLoader">The resourceLoader instance.</param>
        public WebLinkBookmarkMonitor(
            ILogger<WebLinkBookmarkMonitor> logger,
            IWebLinkBookmarkApi webLinkBookmarkApi,
            IMessenger messenger,
            IAppSettings appSettings,
            IResourceLoader resourceLoader)
            : base(messenger)
        {
            this.logger = logger;
            this.webLinkBookmarkApi = webLinkBookmarkApi;
            this.appSettings = appSettings;
            this.resourceLoader = resourceLoader;
        }

        /// <inheritdoc/>
        public IEnumerable<Bookmark> FetchWebLinkBookmarkData()
        {
            // Returns the cached list object itself; a later refresh swaps the reference instead
            // of changing a list a caller already holds.
            return this.WeblinkBookmarks;
        }

        /// <inheritdoc/>
        public async Task RefreshWebLinkBookmarkAsync()
        {
            await this.RefreshSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var bookmarksData = await this.webLinkBookmarkApi.GetWebLinkBookmarksAsync().ConfigureAwait(false);
                // A null response is handled like a thrown exception: the old list stays and the
                // same two error messages are sent.
                if (bookmarksData != null)
                {
                    this.WeblinkBookmarks = bookmarksData.Bookmarks;
                }
                else
                {
                    this.messenger.Send(new ServerErrorEvent("GetWeblinksError"));
                    this.messenger.Send(new InfoBarNotifyEvent((this.resourceLoader.GetString("ErrorGetWeblinksMessage"), true)));
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.RefreshWebLinkBookmarkAsync));
                this.messenger.Send(new ServerErrorEvent("GetWeblinksError"));
                this.messenger.Send(new InfoBarNotifyEvent((this.resourceLoader.GetString("ErrorGetWeblinksMessage"), true)));
            }
            finally
            {
                // Released in finally so a failed fetch cannot leave the semaphore held and block
                // every later refresh.
                this.RefreshSemaphore.Release();
            }
        }

        /// <inheritdoc />
        public override void Start()
        {
            if (this.BackgroundHandler == null)
            {
                // A null customization response counts as disabled, because the lifted comparison
                // with true yields false.
                if (this.appSettings.TenantCustomizationResponse?.PersonalBookmarksEnabled == true)
                {
                    // Fires once at once (TimeSpan.Zero) and then every 900 seconds, that is every
                    // 15 minutes, on the task pool.
                    this.BackgroundHandler =
                        Observable
                        .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(900), TaskPoolScheduler.Default)
                        .Subscribe(async x =>
                        {
                            await this.RefreshWebLinkBookmarkAsync().ConfigureAwait(false);
                        });
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // The semaphore is disposed only on an explicit dispose, before the base class
                    // cleanup runs.
                    this.RefreshSemaphore?.Dispose();
                    base.Dispose(disposing);
                }
            }
        }
    }
}
