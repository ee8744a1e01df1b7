using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides app information used by the Agent plugin.
    /// </summary>
    public interface ILanvaRenMdmApi
    {
        /// <summary>
        /// Retrieves the active application information for a user.
        /// </summary>
        /// <param name="userSid">The user SID.</param>
        /// <param name="includeHiddenApps">Whether apps marked as Hidden From Catalog in the Apps & Books section shall be included in the result.</param>
        /// <param name="apps">The set of active Apps, sorted by Name in ascending order.</param>
        /// <returns>True if the operation was successful.</returns>
        bool GetApps(string userSid, bool includeHiddenApps, out AppDeploymentInfo[] apps);

        bool GetAppsByUserSid(string userSid, bool includeHiddenApps, out AppDeploymentInfo[] apps);

        /// <summary>
        /// Retrieve the archived apps info for a user
        /// </summary>
        /// <param name="userSid">user sid</param>
        /// <param name="includeHiddenApps">Whether apps marked as Hidden From Catalog in the Apps & Books section shall be included in the result.</param>
        /// <param name="apps">The set of archived Apps, sorted by Name in ascending order.</param>
        bool GetArchivedApps(string userSid, bool includeHiddenApps, out AppDeploymentInfo[] apps);

        /// <summary>
        /// Retrieves the Active Applications for a user.
        /// </summary>
        /// <param name="appId">AppId from BUEM.</param>
        /// <param name="userSid">User SID.</param>
        /// <param name="app">The gathered App data.</param>
        /// <returns>True if the operation was successful.</returns>
        bool GetApp(string appId, string userSid, out AppDeploymentInfo app);

        /// <summary>
        /// Retrieves the Archived Applications for a user.
        /// </summary>
        /// <param name="appId">AppId from BUEM.</param>
        /// <param name="userSid">User SID.</param>
        /// <param name="app">The gathered App data.</param>
        /// <returns>True if the operation was successful.</returns>
        bool GetArchivedApp(string appId, string userSid, out AppDeploymentInfo app);

        /// <summary>
        /// Find SIDs from the registry.  Does not include Windows built in SIDs.
        /// </summary>
        /// <returns>An enumerator of SIDs strings.  Can contain no elements.</returns>
        IEnumerable<string> GetAllSidsFromRegistry();
    }
}
