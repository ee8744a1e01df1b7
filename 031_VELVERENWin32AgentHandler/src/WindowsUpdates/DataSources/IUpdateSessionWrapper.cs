/*
 * Wraps creating an update session, searching it with a query that also hands back the searcher,
 * and querying history from a start index.
 */
namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    public interface IUpdateSessionWrapper
    {
        WUApiLib.UpdateSession Create();

        WUApiLib.ISearchResult Search(WUApiLib.UpdateSession updateSession, string query, out WUApiLib.IUpdateSearcher updateSearcher);

        WUApiLib.IUpdateHistoryEntryCollection QueryHistory(WUApiLib.UpdateSession updateSession, string criteria, int startIndex, int count);
    }
}
