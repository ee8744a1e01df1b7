/*
 * Extends the generic profile metadata contract with a delete by profile uuid and user sid that
 * returns no count.
 */
using System;
using System.Threading.Tasks;
using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IProfileMetadataRepository : IGenericRepositoryAsync<ProfileMetadataModel>
    {
        Task DeleteProfileMetadataAsync(Guid profileUuid, string userSid);
    }
}
