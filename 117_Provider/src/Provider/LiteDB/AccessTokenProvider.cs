/*
 * Keeps one access token record in storage. Saving overwrites the first stored record, or creates
 * one if none exists, and reading returns that same first record or null. Each call opens and
 * disposes its own storage context.
 */
using Core.Model;
using Core.Provider;
using Storage.Contexts;
using Storage.Repositories;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.LiteDB
{
    public class AccessTokenProvider : IAccessTokenProvider
    {
        private readonly IDbContext dbContext;

        public AccessTokenProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task SaveTokenAsync(string token)
        {
            // A null or empty token is ignored, so this method never clears a token that is
            // already stored.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            using(var storageContext = dbContext.GetAsyncStorageContext())
            {
                var accessTokens = await storageContext.AccessTokenRepository.GetAllAsync();

                // Only the first record is reused. If several exist, the rest stay untouched, and
                // GetTokenAsync also reads whichever record comes first.
                var accessToken = accessTokens.FirstOrDefault();
                if (accessToken == null)
                {
                    accessToken = new Core.Model.AccessToken { Token = token, LastModifiedOn = DateTime.UtcNow };
                }
                else
                {
                    accessToken.Token = token;
                    accessToken.LastModifiedOn = DateTime.UtcNow;
                }

                await storageContext.AccessTokenRepository.UpsertAsync(accessToken);
              }
        }

        public async Task<Core.Model.AccessToken> GetTokenAsync()
        { 
           using(var storageContext = dbContext.GetAsyncStorageContext())
           {
                var accessTokens = await storageContext.AccessTokenRepository.GetAllAsync();
                return accessTokens.FirstOrDefault();
           }
        }
    }
}
