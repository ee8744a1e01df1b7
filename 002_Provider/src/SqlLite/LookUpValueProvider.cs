/*
 * Keeps named string values in the LookUpValues table, with save, delete and read operations that
 * each wait on the shared Helper.AgentDatabaseSemaphore and release it in a finally block. The
 * asynchronous methods use WaitAsync with ConfigureAwait(false), while GetAllLookups blocks on
 * Wait. Saving upserts by exact name, whereas single-name delete and read lower-case both sides,
 * so "Proxy" and "proxy" are different names to a save but the same name to a read or delete.
 */
namespace Provider.SqlLite
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.GenericHelper;

    using Core.Model;

    using Provider.Helpers;
    using Helper = Provider.Helpers.Helper;

    public class LookUpValueProvider
    {
        private readonly IHelper helper;

        public LookUpValueProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Upserts one value. If a row with exactly this name exists, its Value is overwritten;
        /// otherwise a new entity from ToLookUpValueEntity is added. Returns true when at least one
        /// row was written.
        /// </summary>
        public async Task<bool> SaveLookUpValueAsync(LookUpValueModel lookUp)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    var lookupExists = context.LookUpValues.FirstOrDefault(l => l.Name == lookUp.Name);
                    if (lookupExists != null)
                    {
                        lookupExists.Value = lookUp.Value;
                    }
                    else
                    {
                        context.LookUpValues.Add(lookUp.ToLookUpValueEntity());
                    }

                    return await context.SaveChangesAsync().ConfigureAwait(false) > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Batch form of the upsert: every insert and update is tracked in one context and written
        /// by a single SaveChangesAsync, whose affected-row count is returned.
        /// </summary>
        public async Task<int> SaveLookUpValueAsync(ICollection<LookUpValueModel> lookupValues)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var lookup in lookupValues)
                    {
                        var lookupExists = context.LookUpValues.FirstOrDefault(l => l.Name == lookup.Name);
                        if (lookupExists != null)
                        {
                            lookupExists.Value = lookup.Value;
                        }
                        else
                        {
                            context.LookUpValues.Add(lookup.ToLookUpValueEntity());
                        }
                    }

                    return await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<int> DeleteLookUpValueAsync(string name)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Both names are lower-cased, so deletion ignores case. A missing name returns
                    // 0 without calling SaveChangesAsync.
                    var lookupExists = context.LookUpValues.FirstOrDefault(lv => lv.Name.ToLower() == name.ToLower());
                    if (lookupExists == null)
                    {
                        return 0;
                    }

                    context.LookUpValues.Remove(lookupExists);
                    return await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<string> GetLookUpValueAsync(string name)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Projects only the Value column; returns null when no name matches
                    // case-insensitively.
                    var lookupPair = await context.LookUpValues.Where(lookUp => lookUp.Name.ToLower() == name.ToLower())
                                     .Select(lookUp => lookUp.Value).FirstOrDefaultAsync().ConfigureAwait(false);
                    return lookupPair;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<Dictionary<string, string>> GetAllLookupsAsync(ICollection<string> names)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // names.Contains becomes part of the database query, so only the requested
                    // rows load; matching here is exact, not lower-cased as in
                    // GetLookUpValueAsync.
                    var lookupValues = context.LookUpValues.Where(lv => names.Contains(lv.Name)).ToList();
                    var lookupDictionary = new Dictionary<string, string>();
                    if (lookupValues.Count > 0)
                    {
                        var lookupModels = lookupValues.Select(lookUp => lookUp.ToLookUpValueModel()).ToList();
                        foreach (var lookup in lookupModels)
                        {
                            // Dictionary.Add throws if two loaded rows share the same name.
                            lookupDictionary.Add(lookup.Name, lookup.Value);
                        }
                    }

                    // Task.FromResult only wraps the finished dictionary. Requested names with no
                    // row are simply absent from it.
                    return await Task.FromResult(lookupDictionary).ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IList<LookUpValueModel> GetAllLookups()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The first ToList runs the query, so ToLookUpValueModel converts the loaded
                    // entities in memory rather than inside the database query.
                    var lookupValues = context.LookUpValues.ToList().Select(entity => entity.ToLookUpValueModel()).ToList();
                    return lookupValues;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
