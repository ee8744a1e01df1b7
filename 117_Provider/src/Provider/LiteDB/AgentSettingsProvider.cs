/*
 * Reads, writes and deletes string-keyed agent settings through the settings repository, opening a
 * fresh storage context per call. The single-key delete, the list delete and both saves catch any
 * exception, log a warning and return false. The delete-all and the three reads let exceptions
 * reach the caller. Boolean results come from repository counts: deletes succeed only when more
 * than zero rows are reported, while the list save succeeds for any count of zero or more.
 */
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using Storage.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.LiteDB
{
    public class AgentSettingsProvider : IAgentSettingBusiness, IAgentSettingsProvider
    {
        private readonly IDbContext dbContext;
        private readonly ILogger logger;

        public AgentSettingsProvider(IDbContext dbContext, ILogger<AgentSettingsProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        public async Task<bool> DeleteAgentSettingAsync(string key)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // Returns true only when at least one row was removed, so a key that does not
                    // exist returns false, just as a failure does.
                    return await storageContext.AgentSettingsRepository.DeleteAsync(key) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to delete AgentSetting: {key}", key);

                return false;
            }
        }

        public async Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // One matching key is enough for true. An empty list reports zero removed and
                    // returns false.
                    return await storageContext.AgentSettingsRepository.DeleteAsync(settingkeys) > 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to delete AgentSetting list");

                return false;
            }
        }

        public async Task<bool> DeleteAgentSettingsAsync()
        {
            // Unlike the other deletes, this has no catch, so storage errors reach the caller. An
            // already empty store returns false.
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                return await storageContext.AgentSettingsRepository.DeleteAllAsync() > 0;
            }
        }

        public async Task<AgentSettingModel[]> GetAllSettingsAsync()
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var agentSettings = await storageContext.AgentSettingsRepository.GetAllAsync();

                return agentSettings.ToArray();
            }
        }

        public async Task<AgentSettingModel> GetSettingsAsync(string key)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // SingleOrDefault throws if two settings share the key, and that exception is not
                // caught here.
                var agentSettings = await storageContext.AgentSettingsRepository.GetManyAsync(e => e != null && e.Key == key);

                return agentSettings.SingleOrDefault();
            }
        }

        public async Task<Dictionary<string, string>> GetSettingsAsync(string[] keys)
        {
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                var agentSettings = await storageContext.AgentSettingsRepository.GetAllAsync();

                // Loads every setting and filters in memory. Keys missing from storage are simply
                // absent from the dictionary, and ToDictionary throws if a key is stored twice.
                // For example, asking for keys "a" and "b" when only "a" is stored gives a
                // one-entry dictionary.
                return agentSettings.Where(e => e != null && keys.Contains(e.Key)).ToDictionary(k => k.Key, v => v.Value);
            }
        }

        public async Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    return await storageContext.AgentSettingsRepository.UpsertAsync(agentSetting);
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to save AgentSetting.");

                return false;
            }
        }

        public async Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings)
        {
            try
            {
                using (var storageContext = dbContext.GetAsyncStorageContext())
                {
                    // A count of zero still counts as success, so saving an empty list returns
                    // true.
                    return await storageContext.AgentSettingsRepository.UpsertManyAsync(agentSettings) >= 0;
                }
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Failed to save AgentSetting.");

                return false;
            }
        }
    }
}
