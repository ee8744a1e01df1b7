/*
 * Keeps agent settings as key/value rows in the local database and offers synchronous and
 * asynchronous versions of the same save, delete and read operations. Every public method takes
 * the shared Helper.AgentDatabaseSemaphore, opens a short-lived awWindowsAgentProviderDbEntities
 * context and releases the semaphore in a finally block, so settings access is serialized with the
 * other providers that use that semaphore. Saves upsert by key and report through
 * SaveResultCommon, while MapPocOtoEntity and MapEntityToPoco convert between AgentSettingModel
 * and the AgentSetting entity. Most methods catch and log exceptions and return false, null or an
 * empty or partial result; GetSettingsAsync with a key array lets database exceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using static Storage.Common.Enforce;

namespace Provider.SqlLite
{
    using System.Threading.Tasks;

    public class AgentSettingsProvider
    {
        /// <summary>
        /// Passed to every new database context and used for nothing else in this class.
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Receives a warning for each caught exception and trace messages describing save results.
        /// </summary>
        private readonly ILogger logger;

        public AgentSettingsProvider(IHelper helper, ILogger<AgentSettingsProvider> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// This method is used to save the agent settings into the database
        /// </summary>
        /// <param name="agentSetting">agentsettings</param>       
        /// <returns>Bool value</returns>
        public bool SaveAgentSetting(AgentSettingModel agentSetting)
        {
            // The argument check runs before the semaphore is taken and outside the try, so
            // anything it raises goes straight to the caller without touching the lock or the
            // catch below.
            NotNull(agentSetting, nameof(agentSetting));
            // The synchronous wait blocks the calling thread until the shared semaphore is free.
            // The finally releases it whether the save succeeds, throws or returns from inside the
            // using.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Upsert by key: an existing row keeps its Id and only its Value is replaced,
                    // while a new key gets a row with a fresh Guid Id from MapPocOtoEntity.
                    var existingSetting = context.AgentSettings.FirstOrDefault(b => b.Key == agentSetting.Key);
                    if (existingSetting != null)
                    {
                        existingSetting.Value = agentSetting.Value;
                    }
                    else
                    {
                        context.AgentSettings.Add(MapPocOtoEntity(agentSetting));
                    }
                    // SaveChanges returns the number of rows written. SaveResultCommon logs that
                    // count and treats zero as success, so a save that writes nothing still
                    // returns true.
                    return SaveResultCommon(agentSetting?.Key, context.SaveChanges());
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to save AgentSetting.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            // Reached only after an exception was caught and logged.
            return false;
        }

        /// <summary>
        /// Applies the same per-key upsert to each item and writes all of them with one SaveChanges
        /// call, which is why SaveResultCommon gets a null name. A null list throws inside the try
        /// and is reported as false.
        /// </summary>
        public bool SaveAgentSetting(IList<AgentSettingModel> agentSettings)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var agentSetting in agentSettings)
                    {
                        var existingSetting = context.AgentSettings.FirstOrDefault(b => b.Key == agentSetting.Key);
                        if (existingSetting != null)
                        {
                            existingSetting.Value = agentSetting.Value;
                        }
                        else
                        {
                            context.AgentSettings.Add(MapPocOtoEntity(agentSetting));
                        }
                    }
                    return SaveResultCommon(null, context.SaveChanges());
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed save AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            return false;
        }

        /// <summary>
        /// Asynchronous counterpart of the single-item save. The key lookup still runs
        /// synchronously, and only the semaphore wait and SaveChangesAsync are awaited, with
        /// ConfigureAwait(false) so the continuations do not resume on the caller's context.
        /// </summary>
        public async Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
        {
            NotNull(agentSetting, nameof(agentSetting));
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var existingSetting = awWindowsAgentProviderDbEntities.AgentSettings.FirstOrDefault(b => b.Key == agentSetting.Key);
                    if (existingSetting != null)
                    {
                        existingSetting.Value = agentSetting.Value;
                    }
                    else
                    {
                        awWindowsAgentProviderDbEntities.AgentSettings.Add(MapPocOtoEntity(agentSetting));
                    }
                    var result = await awWindowsAgentProviderDbEntities.SaveChangesAsync().ConfigureAwait(false);

                    return SaveResultCommon(agentSetting?.Key, result);
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed save AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return false;
        }

        /// <summary>
        /// Asynchronous batch version. As in the synchronous overload, all upserts are staged in
        /// one context and written by a single SaveChangesAsync.
        /// </summary>
        public async Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var agentSetting in agentSettings)
                    {
                        var existingSetting = awWindowsAgentProviderDbEntities.AgentSettings.FirstOrDefault(b => b.Key == agentSetting.Key);
                        if (existingSetting != null)
                        {
                            existingSetting.Value = agentSetting.Value;
                        }
                        else
                        {
                            awWindowsAgentProviderDbEntities.AgentSettings.Add(MapPocOtoEntity(agentSetting));
                        }
                    }

                    var result = await awWindowsAgentProviderDbEntities.SaveChangesAsync().ConfigureAwait(false);
                    return SaveResultCommon(null, result);
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed save AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return false;
        }

        /// <summary>        
        /// Delete agent setting.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Bool</returns>
        public bool DeleteAgentSetting(string key)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var entity = awWindowsAgentProviderDbEntities.AgentSettings.First(pg => pg.Key.ToLower() == key.ToLower());
                    awWindowsAgentProviderDbEntities.AgentSettings.Remove(entity);
                    return awWindowsAgentProviderDbEntities.SaveChanges() > 0;
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed delete from AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            return false;
        }

        /// <summary>
        /// Delete agent setting.
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Bool</returns>
        public async Task<bool> DeleteAgentSettingAsync(string key)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var entity = awWindowsAgentProviderDbEntities.AgentSettings.First(pg => pg.Key.ToLower() == key.ToLower());
                    awWindowsAgentProviderDbEntities.AgentSettings.Remove(entity);
                    return await awWindowsAgentProviderDbEntities.SaveChangesAsync().ConfigureAwait(false) > 0;
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed delete from AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return false;
        }

        /// <summary>
        /// Enumerates every setting row and keeps each one whose key equals a given key under the
        /// invariant culture, ignoring case, then removes them all with one SaveChanges. The key
        /// comparison runs in memory for each row, so the whole table is read. Returns false when
        /// nothing matched, because SaveChanges then writes zero rows.
        /// </summary>
        public bool DeleteAgentSettings(IList<string> settingkeys)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var entitiesToDeleted = new List<AgentSetting>();
                    foreach (var setting in context.AgentSettings)
                    {
                        entitiesToDeleted.AddRange(settingkeys.Where(key => setting.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase)).Select(key => setting));
                    }
                    context.AgentSettings.RemoveRange(entitiesToDeleted);
                    return context.SaveChanges() > 0;
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed delete from AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            return false;
        }

        /// <summary>
        /// Get all the settings
        /// </summary>
        /// <returns>
        /// AgentSetting
        /// </returns>
        public AgentSettingModel[] GetAllSettings()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            var models = new List<AgentSettingModel>();
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var a in awWindowsAgentProviderDbEntities.AgentSettings.Select(pex => pex))
                    {
                        var poco = MapEntityToPoco(a);
                        models.Add(poco);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to get AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return models.ToArray();
        }

        /// <summary>
        ///  Get all the settings
        /// </summary>
        /// <returns>
        /// AgentSetting
        /// </returns>
        public async Task<AgentSettingModel[]> GetAllSettingsAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            var models = new List<AgentSettingModel>();
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var a in awWindowsAgentProviderDbEntities.AgentSettings.Select(pex => pex))
                    {
                        var poco = MapEntityToPoco(a);
                        models.Add(poco);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to get AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return models.ToArray();
        }

        /// <summary>
        /// Get settings based on the key passed
        /// </summary>
        /// <param name="key">setting key</param>
        /// <returns>Agent setting</returns>
        public AgentSettingModel GetSettings(string key)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var agentSetting = awWindowsAgentProviderDbEntities.AgentSettings.Where(pex => pex.Key == key).FirstOrDefault();
                    if (agentSetting != null)
                    {
                        return MapEntityToPoco(agentSetting);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to get AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            return null;  
        }
        /// <summary>
        /// Returns a key-to-value map for the rows whose key is in keys, and keys without a row are
        /// simply absent. For example, asking for "a" and "b" when only "a" is stored gives one
        /// entry for "a". If an exception is raised while the map is being filled, the catch
        /// returns the entries added before it.
        /// </summary>
        public Dictionary<string, string> GetSettings(string[] keys)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            var settingsResult = new Dictionary<string, string>();
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var result = awWindowsAgentProviderDbEntities.AgentSettings.Where(pex => keys.Contains(pex.Key)).ToList();
                    if (result.Count > 0)
                    {
                        foreach (var entity in result)
                        {
                            var poco = MapEntityToPoco(entity);
                            settingsResult.Add(poco.Key, poco.Value);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to get AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
            return settingsResult;
        }
        /// <summary>
        /// Get settings based on the key passed
        /// </summary>
        /// <param name="key">setting key</param>
        /// <returns>Agent setting</returns>
        public async Task<AgentSettingModel> GetSettingsAsync(string key)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var agentSetting = await awWindowsAgentProviderDbEntities.AgentSettings.Where(pex => pex.Key == key).FirstOrDefaultAsync().ConfigureAwait(false);
                    if (agentSetting != null)
                    {
                        return MapEntityToPoco(agentSetting);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to get AgentSettings.");
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            return null;
        }
        /// <summary>
        /// Same lookup as the synchronous key-array overload, but with no catch, so any exception
        /// reaches the caller after the semaphore is released. The dictionary is built inside the
        /// using and is returned only on success. The query still runs synchronously through
        /// ToList.
        /// </summary>
        public async Task<Dictionary<string, string>> GetSettingsAsync(string[] keys)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var awWindowsAgentProviderDbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var result = awWindowsAgentProviderDbEntities.AgentSettings.Where(pex => keys.Contains(pex.Key)).ToList();

                    var settingsResult = new Dictionary<string, string>();
                    if (result.Count > 0)
                    {
                        foreach (var entity in result)
                        {
                            var poco = MapEntityToPoco(entity);
                            settingsResult.Add(poco.Key, poco.Value);
                        }
                    }
                    return settingsResult;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Logs the outcome of a SaveChanges count under the given name and returns true for any
        /// count of zero or more. For example, 2 logs a trace that the value was saved and returns
        /// true, and 0 logs a no-changes trace and still returns true. Only a negative count logs a
        /// warning and returns false.
        /// </summary>
        private bool SaveResultCommon(string name, int savedResult)
        {
            if (savedResult < 0)
            {
                logger.LogWarning("Failed to save to db {name}", name);
            }
            else if (savedResult == 0)
            {
                logger.LogTrace("No changes to save to db {name}", name);
            }
            else
            {
                logger.LogTrace("Saved value to db {name}", name);
            }

            return savedResult >= 0;
        }

        /// <summary>
        /// Builds a new entity with a freshly generated Guid string as its Id, and it is called
        /// only on the insert path, so updates keep the stored Id. Returns null for a null model.
        /// </summary>
        private AgentSetting MapPocOtoEntity(AgentSettingModel agentSetting)  
        {
            var entity = new AgentSetting();
            if (agentSetting == null)
            {
                return null;
            }
            entity.Id = Guid.NewGuid().ToString();
            entity.Key = agentSetting.Key;
            entity.Value = agentSetting.Value;
            return entity;
        }

        /// <summary>
        /// Copies only Key and Value, and returns null for a null entity.
        /// </summary>
        private AgentSettingModel MapEntityToPoco(AgentSetting agentSetting)
        {
            var model = new AgentSettingModel();
            if (agentSetting == null)
            {
                return null;
            }
            model.Key = agentSetting.Key;
            model.Value = agentSetting.Value;
            return model;
        }
    }
}
