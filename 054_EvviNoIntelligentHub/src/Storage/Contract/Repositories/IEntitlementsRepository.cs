using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.Storage.Contract.Repositories
{
	/// <summary>
	/// Entitlements stored locally, keyed by AppId.
	/// </summary>
	public interface IEntitlementsRepository : IGenericRepository<Entitlement>
	{
	}
}
