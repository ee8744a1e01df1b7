using System;
using System.Runtime.InteropServices;
using WUApiLib;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    public class UpdateSessionWrapper : IUpdateSessionWrapper
    {
        public UpdateSession Create()
        {
            // Create a COM object for UpdateSessionClass using its CLSID.
            // This simulates 'new UpdateSessionClass()' without a direct reference.
            return (UpdateSession)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")));
        }

        /// <summary>
        /// The searcher is returned through the out parameter so the caller can keep using it after
        /// the search.
        /// </summary>
        public ISearchResult Search(UpdateSession updateSession, string query, out IUpdateSearcher updateSearcher)
        {
            updateSearcher = updateSession.CreateUpdateSearcher();

            // Online mode is used due to the fact that the datasource aims to get the list of pending
            // updates that has been released and are applicable to the system.
            // Offline search would require a catalog file.
            updateSearcher.Online = true;
            // Superseded updates are included so older updates still show in the result.
            updateSearcher.IncludePotentiallySupersededUpdates = true;

            ISearchResult searchResult = updateSearcher.Search(query);

            return searchResult;
        }

        public IUpdateHistoryEntryCollection QueryHistory(UpdateSession updateSession, string criteria,
            int startIndex, int count)
        {
            return updateSession.QueryHistory(criteria, startIndex, count);
        }
    }
}
