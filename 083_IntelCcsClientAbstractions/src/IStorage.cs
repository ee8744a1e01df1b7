/*
 * Key-based store: synchronous key checks, listing and removal, with asynchronous typed reads and
 * insert-or-update writes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Abstractions
{
  public interface IStorage
  {
    bool Contains(string key);
    Task<T> GetAsync<T>(string key);
    IEnumerable<string> GetAllKeys();

    Task UpsertAsync<T>(string key, T value);
    void Remove(string key);
  }
}
