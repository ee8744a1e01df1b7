using System;
using System.Globalization;
using EvviNo.Hub.SfdAgent.Diagnostics;
using static EvviNo.Hub.SfdAgent.Diagnostics.Logger;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Encapsulates logic for retrieving update status via Windows Management Instrumentation (WMI).
    /// This is primarily used to detect general hotfix packages that are deployed to the system.
    /// </summary>
    public class WmiUpdateSource
    {
        /// <summary>
        /// Prepares an instance of <see cref="WmiUpdateSource"/> to retrieve update status via WMI.
        /// </summary>
        /// <param name="wmiQueryWrapper">Wrapper for WMI query execution.</param>
        public WmiUpdateSource(IWmiQueryWrapper wmiQueryWrapper)
        {
            this.wmiQueryWrapper = wmiQueryWrapper;
        }

        private readonly IWmiQueryWrapper wmiQueryWrapper;

        /// <summary>
        /// Retrieves the status of a specific update by Article ID via WMI.
        /// </summary>
        /// <param name="articleId">The KB article ID of the update to retrieve (e.g. "KB5005565").</param>
        /// <returns>The update information, or null if the update is not found.</returns>
        public UpdateInfo GetUpdate(string articleId)
        {
            try
            {
                // Article IDs are stored differently in different windows versions
                string digitsOnly = articleId.Replace("KB", string.Empty).Replace("kb", string.Empty);
                string hotfixIdWithPrefix = "KB" + digitsOnly;
                string escapedHotfixId = hotfixIdWithPrefix.Replace("\\", "\\\\").Replace("'", "\\'");

                string query = $"SELECT * FROM Win32_QuickFixEngineering WHERE HotFixID = '{escapedHotfixId}'";

                var results = wmiQueryWrapper.ExecuteQuery(query);

                UpdateInfo latestUpdate = null;
                DateTime latestDate = DateTime.MinValue;

                foreach (var qfeObject in results)
                {
                    DateTime installDate = DateTime.MinValue;
                    var installDateRaw = qfeObject.GetStringProperty("InstalledOn");

                    if (!string.IsNullOrEmpty(installDateRaw))
                    {
                        DateTime.TryParse(installDateRaw, CultureInfo.InvariantCulture, DateTimeStyles.None, out installDate);
                    }

                    var updateInfo = new UpdateInfo
                    {
                        Title = qfeObject.GetStringProperty("Description") ?? "Hotfix",
                        Description = qfeObject.GetStringProperty("Caption") ?? string.Empty,
                        InstallationDate = installDate,
                        IsInstalled = true, // If it exists in QFE, it is installed.
                        UpdateId = qfeObject.GetStringProperty("HotFixID"),
                        Source = "WMI"
                    };

                    var hotfixId = qfeObject.GetStringProperty("HotFixID");
                    if (!string.IsNullOrEmpty(hotfixId))
                    {
                        updateInfo.KBArticleIDs.Add(hotfixId);
                    }

                    // Keep the one with the latest date if multiple matches exist
                    if (installDate > latestDate)
                    {
                        latestDate = installDate;
                        latestUpdate = updateInfo;
                    }
                    else if (latestUpdate == null)
                    {
                        // In case the date was unparseable or min value, still store it if latest is null
                        latestUpdate = updateInfo;
                    }
                }

                if (latestUpdate != null)
                {
                    TraceSource.Information($"Found update for article ID {articleId} via WMI: {latestUpdate.Title}, Installed On: {latestUpdate.InstallationDate}");
                    return latestUpdate;
                }

                TraceSource.Information($"No update found for article ID {articleId} via WMI.");
                return null;
            }
            catch (Exception ex)
            {
                TraceSource.Error($"Error occurred while searching WMI for update {articleId}: {ex.Message}");
                return null;
            }
        }
    }
}
