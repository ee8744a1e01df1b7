using System;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace VELVEREN.Win32.Utilities.OfflineDomainJoin
{
    public interface IOfflineDomainJoinHelper
    {
        Task SetOfflineDomainJoinStatusAsync();

        string FetchRegistryKey(string key);

        void CreateRegistryKeyForDomainJoinConfig(DesiredResource domainJoinConfig);

        void UpdateODJBlobGenerationRequestStatusRegistryKey(string blobGenerationRequestStatus);

        bool IsDomainJoinConfigIdentical(DesiredResource domainJoinConfig);

        Task<DomainJoinStatus> WaitForDeviceDomainJoinAsync(TimeSpan timeout = default, TimeSpan retryInterval = default, CancellationToken cancellationToken = default);
    }
}
