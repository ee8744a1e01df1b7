/*
 * Declares the DSM action repository with only the inherited generic async members.
 */
using Core.Model;
using System.Diagnostics.CodeAnalysis;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface IActionRepository : IGenericRepositoryAsync<DsmActionStoreModel>
    {
    }
}
