using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.AppMetadata;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails
{
    /// <summary>
    /// Fetches an application's metadata (content manifest) from the server.
    /// </summary>
    public interface IAppMetadataFetcher
    {
        Task<(bool, AppStatus, string manifestContent)> FetchAppMetaDataFromServerAsync(string appIdType, System.Guid appId, string userSid, List<string> metadataTypes);

        bool IsCMEncryptionEnabled();
    }
}
