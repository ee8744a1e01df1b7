/*
 * Checks whether the IDM token held in the vault needs renewing and, if so, renews it through the
 * authentication API and fetches a fresh user catalog context. Both public methods read the vault
 * first. They return the stored token unchanged when there is no refresh token, or when the access
 * token is present and has at least 120 seconds left. ValidateTokensAsync also refreshes when a
 * context refresh is forced or the stored context is empty. Otherwise work passes to
 * AttemptRefreshAsync on a long-running task, which holds a static semaphore and re-reads the
 * vault inside it, so a caller queued behind another refresh reuses that result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <inheritdoc cref="ITokenValidatorService" />
    public class TokenValidatorService : ITokenValidatorService
    {
        /// <summary>
        /// Static with a count of one, so it is shared by every instance and at most one
        /// AttemptRefreshAsync body runs at a time in the process.
        /// </summary>
        private static SemaphoreSlim ss = new(1, 1);
        public Dictionary<string, Cookie> Cookies { get; } = new Dictionary<string, Cookie>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenValidatorService"/> class.
        /// </summary>
        /// <param name="tokenVault"></param>
        /// <param name="authenticationApiFactory"></param>
        public TokenValidatorService(IGreenBoxTokenVault tokenVault,
                                     IAuthenticationApiFactory authenticationApiFactory,
                                     ILogger<TokenValidatorService> logger)
        {
            TokenVault = tokenVault;
            AuthenticationApiFactory = authenticationApiFactory;
            Logger = logger;
        }

        private IGreenBoxTokenVault TokenVault { get; }

        private IAuthenticationApiFactory AuthenticationApiFactory { get; }

        private ILogger<TokenValidatorService> Logger { get; }

        /// <inheritdoc />
        public async Task<(IdmToken token, string? userCatalogContext)> ValidateTokensAsync(bool forceUccRefresh = false)
        {
            var token = await TokenVault.GetIdmTokenAsync().ConfigureAwait(false);
            var userCatalogContext = await TokenVault.GetUserCatalogContextAsync().ConfigureAwait(false);

            // A null or empty stored context forces a context refresh even when the caller did not
            // request one.
            forceUccRefresh |= string.IsNullOrEmpty(userCatalogContext);

            // Without a refresh token nothing can be renewed, so the stored token, which may be
            // null, is returned as read.
            if (string.IsNullOrWhiteSpace(token?.RefreshToken))
            {
                return (token!, userCatalogContext);
            }

            // A blank access token counts as expiring. Example: ExpiresOn 90 seconds after
            // DateTime.Now gives 90 < 120, so a refresh is started.
            var accessTokenExpiring = string.IsNullOrWhiteSpace(token?.AccessToken)
                                      || token?.ExpiresOn.Subtract(DateTime.Now).TotalSeconds < 120;

            if (accessTokenExpiring || forceUccRefresh)
            {
                (token, userCatalogContext) = await Task.Factory.StartNew(() => AttemptRefreshAsync(forceUccRefresh),
                        TaskCreationOptions.LongRunning)
                    .Unwrap()
                    .ConfigureAwait(false);
            }

            return (token!, userCatalogContext);
        }

        /// <inheritdoc />
        public async Task<IdmToken?> ValidateIdmTokenAsync()
        {
            var token = await TokenVault.GetIdmTokenAsync().ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(token?.RefreshToken))
            {
                return token;
            }

            var accessTokenExpiring = string.IsNullOrWhiteSpace(token?.AccessToken)
                                      || token?.ExpiresOn.Subtract(DateTime.Now).TotalSeconds < 120;

            if (!accessTokenExpiring)
            {
                return token;
            }

            // Passes false, so a context cookie is fetched here only as a side effect of a
            // successful renewal; the context itself is discarded.
            var result = await Task.Factory.StartNew(() => AttemptRefreshAsync(false),
                    TaskCreationOptions.LongRunning)
                .Unwrap()
                .ConfigureAwait(false);

            return result.token;
        }

        private async Task<(IdmToken? token, string? userCatalogContext)> AttemptRefreshAsync(bool forceUccRefresh)
        {
            await ss.WaitAsync().ConfigureAwait(false);
            try
            {
                // Stays empty if renewal returns false, and an empty context makes the next
                // ValidateTokensAsync call force a refresh again.
                string? userCatalogContext = string.Empty;
                var idmToken = await TokenVault.GetIdmTokenAsync().ConfigureAwait(false);

                // Re-checked after acquiring the semaphore because a caller that refreshed while
                // this one waited may already have stored a fresh token.
                if (IsTokenValid(idmToken))
                {
                    Logger.LogDebug("Returning valid token: {ForceUccRefresh}.", forceUccRefresh);

                    var ucc = forceUccRefresh
                        ? await GetUpdatedUserContextCookieAsync().ConfigureAwait(false)
                        : await TokenVault.GetUserCatalogContextAsync().ConfigureAwait(false);

                    return (idmToken, ucc);
                }

                if (string.IsNullOrWhiteSpace(idmToken?.RefreshToken))
                {
                    Logger.LogDebug("Skipping access token refresh because the refresh token is not available.");
                    userCatalogContext = await TokenVault.GetUserCatalogContextAsync().ConfigureAwait(false);

                    return (idmToken, userCatalogContext);
                }

                Logger.LogDebug("Attempting AT refresh.");

                var accessTokenRenewed = await RenewAccessTokenAsync().ConfigureAwait(false);

                // Only after a successful renewal are a new context cookie fetched and the vault
                // re-read, so the returned token is whatever the vault holds after renewal.
                if (accessTokenRenewed == true)
                {
                    userCatalogContext = await GetUpdatedUserContextCookieAsync().ConfigureAwait(false);

                    idmToken = await TokenVault.GetIdmTokenAsync().ConfigureAwait(false);
                }

                return (idmToken, userCatalogContext);
            }
            finally
            {
                // Released in finally so an exception during renewal does not leave the semaphore
                // held and block every later refresh.
                ss.Release();
            }
        }

        private bool IsTokenValid(IdmToken? idmToken)
        {
            // True only for a non-blank access token with more than 120 seconds remaining; a null
            // token yields false.
            return !string.IsNullOrWhiteSpace(idmToken?.AccessToken) && idmToken?.ExpiresOn.Subtract(DateTime.Now).TotalSeconds > 120;
        }

        private async Task<bool> RenewAccessTokenAsync()
        {
            return await AuthenticationApiFactory.GetAuthenticationApi().RenewAccessTokenAsync().ConfigureAwait(false);
        }

        private async Task<string?> GetUpdatedUserContextCookieAsync()
        {
            return await AuthenticationApiFactory.GetAuthenticationApi().GetUserContextCookie().ConfigureAwait(false);
        }
    }
}
