/*
 * Looks up one update by knowledge-base article ID in the results of a search run through the
 * injected session wrapper. The first match becomes an UpdateInfo marked as installed, with source
 * WUA. A null search result, no match or any exception is logged and returns null, so callers must
 * treat null as not found.
 */
using System;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    public class WuaUpdateSource
    {
        private readonly IUpdateSessionWrapper updateSessionWrapper;

        public WuaUpdateSource(IUpdateSessionWrapper updateSessionWrapper)
        {
            this.updateSessionWrapper = updateSessionWrapper;
        }

        public UpdateInfo GetUpdate(string articleId)
        {
            try
            {
                // The result is dynamic, so Count, indexing and the update properties are bound at
                // run time; a missing member throws and is caught below.
                dynamic updateResult = updateSessionWrapper.Search();
                if (updateResult == null)
                {
                    Logger.TraceSource.Error("Failed to retrieve updates from WUA.");
                    return null;
                }

                for (var i = 0; i < updateResult.Count; i++)
                {
                    var update = updateResult[i];
                    // For example, articleId "kb5001234" matches kbId "5001234" through the
                    // case-insensitive first test. The second test strips only an upper-case "KB",
                    // because Replace is case-sensitive.
                    foreach (string kbId in update.KBArticleIDs)
                    {
                        // match on either format
                        if (string.Equals("KB" + kbId, articleId, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(kbId, articleId.Replace("KB", string.Empty), StringComparison.OrdinalIgnoreCase))
                        {
                            // Only the first matching update is returned, so later matches are
                            // ignored.
                            var updateInfo = new UpdateInfo
                            {
                                Title = update.Title,
                                Description = update.Description,
                                InstallationDate = update.LastDeploymentChangeTime,
                                IsInstalled = true,
                                UpdateId = update.Identity.UpdateID,
                                Source = "WUA"
                            };
                            // All IDs of the matched update are copied, each with a KB prefix, not
                            // just the one that matched.
                            foreach (string updateKbId in update.KBArticleIDs)
                            {
                                updateInfo.KBArticleIDs.Add("KB" + updateKbId);
                            }

                            Logger.TraceSource.Information($"Found update for {articleId} in WUA: {updateInfo.Title}");
                            return updateInfo;
                        }
                    }
                }

                Logger.TraceSource.Information($"No update found for {articleId} in WUA.");
                return null;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the stack trace.
                Logger.TraceSource.Error($"Error occurred while searching for update {articleId}: {ex.Message}");
                return null;
            }
        }
    }
}
