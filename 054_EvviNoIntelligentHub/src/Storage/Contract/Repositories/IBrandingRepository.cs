/*
 * Adds a lookup of branded resources by name to the generic repository operations.
 */
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.Storage.Contract.Repositories
{
	public interface IBrandingRepository : IGenericRepository<BrandedResource>
	{
		BrandedResource Get(string name);
	}
}
