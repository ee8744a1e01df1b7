/*
 * Supplies master key entities: the latest, the one for encrypting, or one looked up by its
 * version string.
 */
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.OAuth2;

namespace LanvaRen.UEM.DesiredStateManagement.Repository.OAuth
{
    public interface IMasterKeyProvider
    {
        Task<MasterKeyEntity> GetLatestKeyEntityAsync();

        Task<MasterKeyEntity> GetEncryptingKeyEntityAsync();

        Task<MasterKeyEntity> GetKeyEntityByVersionAsync(string keyVersion);
    }
}
