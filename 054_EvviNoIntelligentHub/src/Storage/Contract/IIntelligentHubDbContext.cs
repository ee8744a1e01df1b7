/*
 * Exposes branding, entitlement, missing-entitlement and settings repositories together, with
 * Migrate, Close and an async clear of all repositories. The context is disposable.
 */
using EvviNo.IntelligentHub.Storage.Contract.Repositories;
using System;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Storage.Contract
{
	public interface IIntelligentHubDbContext : IDisposable
	{
		IBrandingRepository BrandingRepository { get; }

		IEntitlementsRepository EntitlementsRepository { get; }

		IMissingEntitlementsRepository MissingEntitlementsRepository { get; }

		ISettingsRepository SettingsRepository { get; }

		Task ClearRepositoriesAsync(); // Clear all data from the repositories

		void Migrate();

		void Close();
	}
}
