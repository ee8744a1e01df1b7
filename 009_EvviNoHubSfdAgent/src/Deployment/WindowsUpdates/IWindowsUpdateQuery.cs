using System;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Interface for querying Windows Updates on a Windows Device.
    /// </summary>
    public interface IWindowsUpdateQuery
    {
        /// <summary>
        /// Queries the windows update.
        /// </summary>
        /// <param name="kbNumber">The kb number.</param>
        /// <param name="revision">The revision.</param>
        /// <returns>True if the update is installed.</returns>
        bool QueryUpdate(string kbNumber, string revision);

        /// <summary>
        /// Gets the update installed date.
        /// </summary>
        /// <param name="articleId">The article identifier/KB number.</param>
        /// <returns>The Installed Date of the Patch in Local time</returns>
        DateTime? GetUpdateInstalledDate(string articleId);
    }
}
