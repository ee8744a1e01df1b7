/*
 * Declares a disposable background monitor for web link bookmarks. It offers an asynchronous
 * refresh and a synchronous read of the bookmark data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.WebLinkBookmark;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IWebLinkBookmarkMonitor : IBackgroundMonitorService, IDisposable
    {
        IEnumerable<Bookmark> FetchWebLinkBookmarkData();

        Task RefreshWebLinkBookmarkAsync();
    }
}
