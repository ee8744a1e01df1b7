// Stand-in for the Windows Update Agent interop types (WUApiLib): only the members the agent calls.
// The agent creates the session through the Windows Update Agent COM class; where that class is
// absent (no Windows Update Agent), the creation fails and the agent reports no updates.
using System;
using System.Collections;

namespace WUApiLib
{
    public enum InstallationRebootBehavior
    {
        irbNeverReboots = 0,
        irbAlwaysRequiresReboot = 1,
        irbCanRequestReboot = 2
    }

    public interface UpdateSession
    {
        IUpdateSearcher CreateUpdateSearcher();
        IUpdateHistoryEntryCollection QueryHistory(string criteria, int startIndex, int count);
    }

    public interface IUpdateSearcher
    {
        bool Online { get; set; }
        bool IncludePotentiallySupersededUpdates { get; set; }
        ISearchResult Search(string criteria);
        int GetTotalHistoryCount();
    }

    public interface ISearchResult
    {
        UpdateCollection Updates { get; }
    }

    public interface UpdateCollection : IEnumerable
    {
        int Count { get; }
        IUpdate this[int index] { get; }
    }

    public interface StringCollection : IEnumerable
    {
        int Count { get; }
        string this[int index] { get; }
    }

    public interface IUpdateIdentity
    {
        string UpdateID { get; }
    }

    public interface IInstallationBehavior
    {
        InstallationRebootBehavior RebootBehavior { get; }
    }

    public interface ICategory
    {
        string Name { get; }
    }

    public interface ICategoryCollection : IEnumerable
    {
        int Count { get; }
        ICategory this[int index] { get; }
    }

    public interface IUpdate
    {
        string Title { get; }
        string Description { get; }
        bool IsInstalled { get; }
        bool IsDownloaded { get; }
        StringCollection KBArticleIDs { get; }
        IUpdateIdentity Identity { get; }
        IInstallationBehavior InstallationBehavior { get; }
        ICategoryCollection Categories { get; }
    }

    public interface IUpdateHistoryEntry
    {
        DateTime Date { get; }
    }

    public interface IUpdateHistoryEntryCollection : IEnumerable
    {
        int Count { get; }
        IUpdateHistoryEntry this[int index] { get; }
    }
}
