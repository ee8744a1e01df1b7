using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace VELVEREN.Win32.Utilities.SeededResourcesCacheManager
{
    /// <summary>
    /// To Manage Seeeded Resource cache
    /// </summary>
    public interface IManageSeededResourcesCache
    {
        /// <summary>
        /// To Update Database
        /// </summary>
        bool Update(Dictionary<ResourceType, List<SeededResource>> seededResources);

        /// <summary>
        /// Get Resources from cache
        /// </summary>
        Dictionary<ResourceType, List<SeededResource>> Retrieve();
    }
}
