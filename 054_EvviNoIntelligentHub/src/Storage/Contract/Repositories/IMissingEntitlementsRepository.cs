using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.Storage.Contract.Repositories
{
	/// <summary>
	/// Install records of apps tracked by package family name rather than by an entitlement.
	/// </summary>
	public interface IMissingEntitlementsRepository : IGenericRepository<MissingEntitlement>
	{
	}
}
