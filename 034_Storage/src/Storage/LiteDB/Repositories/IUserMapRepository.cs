/*
 * Extends the generic user map contract with a lookup of one user by its Guid.
 */
using Core.Model;
using Storage.Repositories;
using System;
using System.Threading.Tasks;

namespace Storage.LiteDB.Repositories
{
    public interface IUserMapRepository : IGenericRepositoryAsync<UserMapModel>
    {
        Task<UserMapModel> GetUserByUserUuidAsync(Guid userUuid);
    }
}
