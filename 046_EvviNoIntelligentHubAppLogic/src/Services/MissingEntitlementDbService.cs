/*
 * Wraps the missing-entitlement repository of one database context in a service whose public
 * operations all run under a single one-slot semaphore, so calls never overlap on that context.
 * Each operation takes the lock and calls the repository. It turns the returned row count into a
 * success flag by comparing it with the number of items handed in, logs and rethrows any
 * exception, and releases the lock in finally. The context is created once in the constructor and
 * kept for the life of the service; Dispose releases it together with the semaphore.
 */
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Repositories;

namespace EvviNo.IntelligentHub.App.Logic.Services;

public class MissingEntitlementDbService : IMissingEntitlementDbService, IDisposable
{
    /// <summary>
    /// Created in the constructor and disposed by this class, so the service owns its lifetime;
    /// every repository call goes through this one instance.
    /// </summary>
    private readonly IIntelligentHubDbContext db;
    private readonly ILogger<MissingEntitlementDbService> logger;
    private bool disposedValue;
    /// <summary>
    /// An initial and maximum count of one makes this a mutex shared by the awaiting methods and
    /// the blocking ones; the blocking ones call Wait, so a synchronous caller holds its thread
    /// until the slot frees.
    /// </summary>
    private readonly SemaphoreSlim slimLock = new SemaphoreSlim(1, 1);

    public MissingEntitlementDbService(ILogger<MissingEntitlementDbService> logger, IIntelligentHubDbContextFactory dbContextFactory)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Validator.ValidateObject(dbContextFactory, nameof(dbContextFactory));
        this.logger = logger;
        db = dbContextFactory.CreateDbContext();
    }

    public async Task<bool> AddEntitlementAsync(MissingEntitlement entitlement)
    {
        await slimLock.WaitAsync();
        try
        {
            return await db.MissingEntitlementsRepository.InsertAsync(entitlement) == 1; // only one row to insert
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(AddEntitlementAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public async Task<bool> AddEntitlementsAsync(List<MissingEntitlement> entitlements)
    {
        await slimLock.WaitAsync();
        try
        {
            // A partial insert gives false rather than an exception; for example, 2 rows written
            // for a list of 3 returns false.
            return await db.MissingEntitlementsRepository.InsertAllAsync(entitlements) == entitlements.Count;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(AddEntitlementsAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public void DeleteAllEntitlements()
    {
        slimLock.Wait();
        try
        {
            // Blocks the calling thread on the asynchronous delete while holding the semaphore, so
            // the lock is released only after the delete has finished.
            db.MissingEntitlementsRepository.DeleteAll().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(DeleteAllEntitlements));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public async Task<bool> DeleteEntitlementAsync(MissingEntitlement entitlement)
    {
        await slimLock.WaitAsync();
        try
        {
            return await db.MissingEntitlementsRepository.DeleteAsync(entitlement) == 1; // only one row to delete
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(DeleteEntitlementAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public async Task<bool> DeleteEntitlementsAsync(List<MissingEntitlement> entitlements)
    {
        await slimLock.WaitAsync();
        try
        {
            // Same count check as the insert: deleting 3 of 4 requested rows returns false.
            return await db.MissingEntitlementsRepository.DeleteAsync(entitlements) == entitlements.Count;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(DeleteEntitlementsAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    public List<MissingEntitlement> GetAllEntitlements()
    {
        slimLock.Wait();
        try
        {
            return db.MissingEntitlementsRepository.Get().ToList();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(GetAllEntitlements));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public async Task<bool> SaveEntitlementsAsync(List<MissingEntitlement> entitlements)
    {
        await slimLock.WaitAsync();
        try
        {
            // The table is cleared before inserting, so the stored set is replaced, not merged;
            // when entitlements is null the table is left empty and the method falls through to
            // return false.
            await db.MissingEntitlementsRepository.DeleteAll();
            if (entitlements != null)
            {
                return await db.MissingEntitlementsRepository.InsertAllAsync(entitlements.Where(e => e != null)) == entitlements.Count;
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(SaveEntitlementsAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
        // Reached only when entitlements is null, since every other path either returns or
        // rethrows inside the try block.
        return false;
    }

    public async Task<bool> UpdateEntitlementAsync(MissingEntitlement entitlement)
    {
        await slimLock.WaitAsync();
        try
        {
            return await db.MissingEntitlementsRepository.UpdateAsync(entitlement) == 1; // only one row to update
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(UpdateEntitlementAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    public async Task<bool> UpdateEntitlementsAsync(List<MissingEntitlement> entitlements)
    {
        await slimLock.WaitAsync();
        try
        {
            return await db.MissingEntitlementsRepository.UpdateAllAsync(entitlements) == entitlements.Count;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(UpdateEntitlementsAsync));
            throw;
        }
        finally
        {
            slimLock.Release();
        }
    }

    /// <summary>
    /// Guarded by disposedValue so repeated calls release the context and semaphore only once; with
    /// disposing false nothing is released, but the flag is still set.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                db?.Dispose();
                slimLock?.Dispose();
            }
            disposedValue = true;
        }
    }
}
