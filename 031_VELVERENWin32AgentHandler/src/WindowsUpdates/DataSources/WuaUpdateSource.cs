/*
 * Searches the Windows Update Agent for software updates through a session wrapper. Each update
 * that carries a KB article number becomes an entry with status, reboot need and, for installed
 * updates, the install date from the update history. All work runs synchronously, and the list is
 * returned in an already completed task. An exception during the search or mapping is logged, and
 * the entries built up to that point are returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;
using Microsoft.Extensions.Logging;
using WUApiLib;
using EvviNo.Hub.Common.Extensions;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources
{
    /// <summary>
    /// Windows Update Agent update source
    /// </summary>
    public class WuaUpdateSource : IWindowsUpdateSource
    {
        /// <summary>
        /// Creates the WUA session and runs the search and history queries, which lets the COM
        /// calls be replaced.
        /// </summary>
        private readonly IUpdateSessionWrapper updateSessionWrapper;

        private readonly ILogger<WuaUpdateSource> logger;
        public WuaUpdateSource(IUpdateSessionWrapper updateSessionWrapper, ILogger<WuaUpdateSource> logger)
        {
            this.updateSessionWrapper = updateSessionWrapper;
            this.logger = logger;
        }

        public WindowsUpdateSource UpdateSource => WindowsUpdateSource.API;

        public Task<IList<SystemUpdateEntry>> GetAllWindowsUpdatesAsync()
        {
            IList<SystemUpdateEntry> systemUpdateEntries = new List<SystemUpdateEntry>();
            try
            {
                UpdateSession updateSession = this.updateSessionWrapper.Create();
                // The criteria leave out driver updates; the searcher used comes back through the
                // out parameter and is reused for the history count.
                var updateSearchResult = this.updateSessionWrapper.Search(updateSession, "Type='Software'", out var updateSearcher);
                foreach (IUpdate update in updateSearchResult.Updates)
                {
                    // Only the first KB ID is used, and updates without one are skipped; "5034441"
                    // becomes ArticleId "KB5034441".
                    string articleId = update.KBArticleIDs.Count > 0 ? update.KBArticleIDs[0] : null;
                    if (string.IsNullOrEmpty(articleId) == false)
                    {
                        var updateIdentifier = update.Identity.UpdateID;
                        // Any reboot behaviour above never-reboots counts as needing a reboot, and
                        // an UpdateID that Guid.Parse rejects throws into the catch, ending the
                        // loop for all remaining updates.
                        SystemUpdateEntry systemUpdateEntry = new SystemUpdateEntry()
                        {
                            Platform = "WIN_RT",
                            Source = WindowsUpdateSource.WindowsUpdate.ToString(),
                            ArticleId = "KB" + articleId,
                            Status = this.GetStatus(update),
                            Title = update.Title,
                            Description = update.Description,
                            IsRebootNeeded = update.InstallationBehavior.RebootBehavior > InstallationRebootBehavior.irbNeverReboots,
                            UpdateIdentifier = Guid.Parse(updateIdentifier),
                            Category = update.Categories?[0].Name
                        };
                        // The history lookup runs only for installed updates, so pending and
                        // downloaded entries have no install date.
                        if (update.IsInstalled)
                        {
                            var historyRecord = this.GetHistoryRecord(updateIdentifier, updateSession, updateSearcher);
                            if (historyRecord != null)
                            {
                                systemUpdateEntry.InstalledAt = historyRecord.Date;
                            }
                        }

                        systemUpdateEntries.Add(systemUpdateEntry);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while collecting WUA data");
            }

            return Task.FromResult(systemUpdateEntries);
        }

        /// <summary>
        /// Installed takes precedence over downloaded; an update that is neither installed nor
        /// downloaded is Pending.
        /// </summary>
        private string GetStatus(IUpdate update)
        {
            if (update.IsInstalled)
            {
                return UpdateStatus.Installed.ToString();
            }

            if (update.IsDownloaded == false)
            {
                return UpdateStatus.Pending.ToString();
            }

            return UpdateStatus.Downloaded.ToString();
        }

        private IUpdateHistoryEntry GetHistoryRecord(string updateIdentifier, UpdateSession updateSession, IUpdateSearcher updateSearcher)
        {
            try
            {
                // History is filtered by UpdateID across the whole range from index 0 to the total
                // count, and the first matching record supplies the date.
                var htmlHistoryRecordCollection = this.updateSessionWrapper.QueryHistory(updateSession, "UpdateID='" + updateIdentifier + "'", 0, updateSearcher.GetTotalHistoryCount());

                if (htmlHistoryRecordCollection != null && htmlHistoryRecordCollection.Count > 0)
                {
                    return htmlHistoryRecordCollection[0];
                }
            }
            catch
            {
                // Any query failure is logged as a warning and yields null, leaving InstalledAt
                // unset instead of aborting the scan.
                this.logger.LogWarning("No history record found for update id: {updateIdentifier}", updateIdentifier);
            }
            return null;
        }
    }
}
