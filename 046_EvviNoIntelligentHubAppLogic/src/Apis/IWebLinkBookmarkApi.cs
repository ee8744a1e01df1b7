namespace EvviNo.IntelligentHub.App.Logic.Apis;

using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;

/// <summary>
/// Weblink bookmark API.
/// </summary>
public interface IWebLinkBookmarkApi
{
    /// <summary>
    /// Gets all weblink bookmarks.
    /// </summary>
    /// <returns>All <see cref="WebLinkBookmark"/> details.</returns>
    Task<WebLinkBookmark> GetWebLinkBookmarksAsync();

    /// <summary>
    /// Add weblink bookmark.
    /// </summary>
    /// <param name="webLinkTile">Web link info to add.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> AddWebLinkBookmarkAsync(WebLinkTile webLinkTile);

    /// <summary>
    /// Update weblink bookmark.
    /// </summary>
    /// <param name="webLinkTile">Updated weblink info.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> UpdateWebLinkBookmarkAsync(WebLinkTile webLinkTile);

    /// <summary>
    /// Delete weblink bookmark.
    /// </summary>
    /// <param name="appId">AppId of the web link bookmark.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> DeleteWebLinkBookmarkAsync(string appId);

    /// <summary>
    /// Reorder weblink bookmarks.
    /// </summary>
    /// <param name="weblinkIds">AppIds of all weblinks in arranged order.</param>
    /// <returns>True on success; otherwise False.</returns>
    Task<bool> ReorderWebLinkBookmarksAsync(List<string> weblinkIds);
}
