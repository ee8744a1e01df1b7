using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    public interface IWmiQueryWrapper
    {

        /// <summary>
        /// Wrapper to execute WMI query
        /// </summary>
        IEnumerable<WmiQueryResult> ExecuteQuery(string query);

    }
}
