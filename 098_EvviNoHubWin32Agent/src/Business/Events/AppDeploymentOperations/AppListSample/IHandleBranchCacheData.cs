namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
    using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;

    /// <summary>
    /// Tells whether BranchCache is on and gives an application's peer-to-peer download statistics.
    /// </summary>
    public interface IHandleBranchCacheData
    {
        Task<bool> IsBranchCacheEnabledAsync();

        IList<P2PBranchCacheStatistics> GetBranchCacheStatistics(string productCode);

        P2PStatus GetP2PStatistics(string productCode);
    }
}
