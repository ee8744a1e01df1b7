/*
 * Adds a lookup by key, and a Set that reports success as a bool, to the generic repository.
 */
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.Storage.Contract.Repositories
{
	public interface ISettingsRepository : IGenericRepository<Setting>
	{
		Setting Get(string key);
		bool Set(string key, string value);
	}
}
