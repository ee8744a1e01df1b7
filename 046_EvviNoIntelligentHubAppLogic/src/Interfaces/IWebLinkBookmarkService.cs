using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Bookmark management. It is disposable.
    /// </summary>
    public interface IWebLinkBookmarkService : IDisposable
    {
        /// <summary>
        /// Gets the list of web link bookmark.
        /// </summary>
        /// <returns>List of bookmarks.</returns>
        IEnumerable<Bookmark> GetBookmarks();

        /// <summary>
        /// Gets the list of sorted web link bookmark.
        /// </summary>
        /// <param name="sortOrder">The sort order to sort the entitlements.</param>
        /// <returns>A list of sorted web link bookmark.</returns>
        IEnumerable<Bookmark> GetSortedBookmarks(SortOrder sortOrder);

        /// <summary>
        /// Refreshes the bookmark data that GetBookmarks and GetSortedBookmarks read from.
        /// </summary>
        Task RefreshBookmarksDataAsync();

        /// <summary>
        /// Reorders bookmarks based on the ids provided
        /// </summary>
        /// <param name="bookmarkIds">List of bookmark ids</param>
        /// <returns>True if reordered successfully</returns>
        Task<bool> ReorderBookmarksAsync(List<string> bookmarkIds);

        /// <summary>
        /// Adds provided bookmarks
        /// </summary>
        /// <param name="webLinkTile">Web link tile model</param>
        /// <returns>True if added successfully</returns>
        Task<bool> AddBookmarksAsync(WebLinkTile webLinkTile);

        /// <summary>
        /// Update provided bookmarks
        /// </summary>
        /// <param name="webLinkTile">Web link tile model</param>
        /// <returns>True if updated successfully</returns>
        Task<bool> UpdateBookmarksAsync(WebLinkTile webLinkTile);

        /// <summary>
        /// Removes a provided bookmark
        /// </summary>
        /// <param name="appId">App ID</param>
        /// <returns>True if removed</returns>
        Task<bool> RemoveBookmarksAsync(string appId);
    }
}
