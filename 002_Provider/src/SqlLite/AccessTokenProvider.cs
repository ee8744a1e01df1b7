/*
 * Stores and reads a single access token row in the agent's local database through the
 * awWindowsAgentProviderDbEntities context. Both methods take the shared
 * Helper.AgentDatabaseSemaphore before opening a context and release it in a finally block, so
 * token access is serialized with every other provider that waits on the same semaphore. Neither
 * method catches exceptions, so database errors reach the caller after the semaphore has been
 * released.
 */
using System;
using System.Data.Entity;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using static Storage.Common.Enforce;

namespace Provider.SqlLite
{
    public class AccessTokenProvider
    {
        private readonly IHelper helper;

        public AccessTokenProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Upserts the token. Only the first row is looked at, and it is updated in place rather
        /// than joined by another row, so the table holds at most the one token this class manages.
        /// LastModifiedOn is stamped in UTC on both paths.
        /// </summary>
        public async Task SaveTokenAsync(string token)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var accessToken = await context.AccessTokens.FirstOrDefaultAsync();
                    if (accessToken == null)
                    {
                        context.AccessTokens.Add(new AccessToken()
                        {
                            Token = token,
                            LastModifiedOn = DateTime.UtcNow
                        });
                    }
                    else
                    {
                        accessToken.Token = token;
                        accessToken.LastModifiedOn = DateTime.UtcNow;
                    }

                    await context.SaveChangesAsync();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns null when no row exists. Otherwise it copies the first row into a
        /// Core.Model.AccessToken, and a row with no LastModifiedOn reads back as
        /// DateTime.MinValue.
        /// </summary>
        public async Task<Core.Model.AccessToken> GetTokenAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(helper))
                {
                    var accessToken = await context.AccessTokens.FirstOrDefaultAsync();
                    if (accessToken == null)
                    {
                        return null;
                    }
                    var models = new Core.Model.AccessToken()
                    {
                        Token = accessToken.Token,
                        LastModifiedOn = accessToken.LastModifiedOn ?? DateTime.MinValue
                    };
                    return models;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
