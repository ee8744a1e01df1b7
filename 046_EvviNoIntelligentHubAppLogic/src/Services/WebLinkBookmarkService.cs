/*
 * Serves web link bookmarks by reading the list cached in the bookmark monitor. Add, update,
 * reorder and remove call the bookmark API and, only when it returns true, ask the monitor to
 * refresh that cache before returning true. When the API returns false, the cache is left as it
 * was and false is returned. Refresh errors are logged here and never reach the caller.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;

using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Implements the the <see cref="IWebLinkBookmarkService"/> class.
    /// </summary>
    public class WebLinkBookmarkService : IWebLinkBookmarkService, IDisposable
    {
        private readonly ILogger logger;
        private readonly IMessenger messenger;
        private readonly IWebLinkBookmarkApi webLinkBookmarkApi;
        private readonly IWebLinkBookmarkMonitor webLinkBookmarkMonitor;
        /// <summary>
        /// Gate for RefreshBookmarksDataAsync; it is waited on for only 10 ms, so it throttles
        /// overlapping calls rather than blocking them.
        /// </summary>
        private readonly SemaphoreSlim initializeBookmarks = new SemaphoreSlim(1, 1);
        private bool disposedValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebLinkBookmarkService"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="messenger">The messenger instance.</param>
        /// <param name="webLinkBookmarkApi">The Weblink Bookmark api.</param>
        /// <param name="webLinkBookmarkMonitor">The WebLinkBookmarkMonitor instance.</param>
        public WebLinkBookmarkService(
            ILogger<WebLinkBookmarkService> logger,
            IMessenger messenger,
            IWebLinkBookmarkApi webLinkBookmarkApi,
            IWebLinkBookmarkMonitor webLinkBookmarkMonitor)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(webLinkBookmarkApi, nameof(webLinkBookmarkApi));
            Validator.ValidateObject(webLinkBookmarkMonitor, nameof(webLinkBookmarkMonitor));

            this.logger = logger;
            this.messenger = messenger;
            this.webLinkBookmarkApi = webLinkBookmarkApi;
            this.webLinkBookmarkMonitor = webLinkBookmarkMonitor;
        }

        /// <inheritdoc/>
        public IEnumerable<Bookmark> GetBookmarks()
        {
            return this.webLinkBookmarkMonitor.FetchWebLinkBookmarkData();
        }

        /// <inheritdoc/>
        public IEnumerable<Bookmark> GetSortedBookmarks(SortOrder sortOrder)
        {
            var items = this.GetBookmarks();
            switch (sortOrder)
            {
                case SortOrder.Ascending:
                    // OrderBy is lazy and stable: sorting happens when the caller enumerates, over
                    // the list the monitor held at this call, and equal names keep server order. A
                    // null list stays null.
                    return items?.OrderBy(x => x.Name);
                case SortOrder.Descending:
                    return items?.OrderByDescending(x => x.Name);
                default:
                    // Orders other than Ascending and Descending return the list in its server order.
                    return items;
            }
        }

        /// <inheritdoc/>
        public async Task RefreshBookmarksDataAsync()
        {
            // Waits at most 10 ms; on timeout acquired is false and the refresh still runs,
            // relying on the monitor's own semaphore to serialize the fetch.
            var acquired = await this.initializeBookmarks.WaitAsync(10).ConfigureAwait(false);
            try
            {
                await this.webLinkBookmarkMonitor.RefreshWebLinkBookmarkAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Swallowed so an API change that succeeded still returns true even if the cache
                // refresh fails.
                this.logger.LogError(ex, nameof(this.RefreshBookmarksDataAsync));
            }
            finally
            {
                // Releases only what was acquired: releasing a SemaphoreSlim with maximum count 1
                // that is already free throws SemaphoreFullException.
                if (acquired)
                {
                    this.initializeBookmarks.Release();
                }
            }
        }

        /// <inheritdoc/>
        public async Task<bool> ReorderBookmarksAsync(List<string> bookmarkIds)
        {
            var reorder = await this.webLinkBookmarkApi.ReorderWebLinkBookmarksAsync(bookmarkIds).ConfigureAwait(false);
            if (reorder)
            {
                await this.RefreshBookmarksDataAsync().ConfigureAwait(false);
                return true;
            }

            return false;
        }

        /// <inheritdoc/>
        public async Task<bool> AddBookmarksAsync(WebLinkTile webLinkTile)
        {
            var add = await this.webLinkBookmarkApi.AddWebLinkBookmarkAsync(webLinkTile).ConfigureAwait(false);
            if (add)
            {
                await this.RefreshBookmarksDataAsync().ConfigureAwait(false);
                // Sent after the awaited refresh, so handlers that call GetBookmarks read the
                // updated cache rather than the old one.
                this.messenger.Send(new RefreshWebLinkBookmarksEvent());
                return true;
            }

            return false;
        }

        /// <inheritdoc/>
        public async Task<bool> UpdateBookmarksAsync(WebLinkTile webLinkTile)
        {
            var update = await this.webLinkBookmarkApi.UpdateWebLinkBookmarkAsync(webLinkTile).ConfigureAwait(false);
            if (update)
            {
                await this.RefreshBookmarksDataAsync().ConfigureAwait(false);
                this.messenger.Send(new RefreshWebLinkBookmarksEvent());
                return true;
            }

            return false;
        }

        /// <inheritdoc/>
        public async Task<bool> RemoveBookmarksAsync(string appId)
        {
            var remove = await this.webLinkBookmarkApi.DeleteWebLinkBookmarkAsync(appId).ConfigureAwait(false);
            if (remove)
            {
                // Unlike add and update, no RefreshWebLinkBookmarksEvent is sent after a removal.
                await this.RefreshBookmarksDataAsync().ConfigureAwait(false);
                return true;
            }

            return false;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.initializeBookmarks.Dispose();
                }

                // Set outside the disposing check so a second Dispose call does nothing and the
                // semaphore is not disposed twice.
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(disposing: true);
            // The class declares no finalizer; the call keeps the standard pattern for subclasses
            // that add one.
            GC.SuppressFinalize(this);
        }
    }
}
