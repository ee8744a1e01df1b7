using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Console.Security;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Implements token services.
    /// </summary>
    public class TokenService : ITokenService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenService"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="greenBoxTokenVault">The IGreenBoxTokenVault interface.</param>
        /// <param name="consoleTokenVault">The IConsoleTokenVault interface.</param>
        /// <param name="securityInstrumentsTokenVault">The ISecurityInstrumentsTokenVault interface.</param>
        public TokenService(ILogger<TokenService> logger, IGreenBoxTokenVault greenBoxTokenVault, IConsoleTokenVault consoleTokenVault, ISecurityInstrumentsTokenVault securityInstrumentsTokenVault)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
            Validator.ValidateObject(greenBoxTokenVault, nameof(greenBoxTokenVault));
            this.GreenBoxTokenVault = greenBoxTokenVault;
            Validator.ValidateObject(consoleTokenVault, nameof(consoleTokenVault));
            this.ConsoleTokenVault = consoleTokenVault;
            Validator.ValidateObject(securityInstrumentsTokenVault, nameof(securityInstrumentsTokenVault));
            this.SecurityInstrumentsTokenVault = securityInstrumentsTokenVault;
        }

        /// <summary>
        /// Gets the IConsoleTokenVault interface.
        /// </summary>
        private IConsoleTokenVault ConsoleTokenVault { get; }

        /// <summary>
        /// Gets the GreenBoxTokenVault interface.
        /// </summary>
        private IGreenBoxTokenVault GreenBoxTokenVault { get; }

        /// <summary>
        /// Gets the ISecurityInstrumentsTokenVault interface.
        /// </summary>
        private ISecurityInstrumentsTokenVault SecurityInstrumentsTokenVault { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private ILogger<TokenService> logger { get; }

        /// <summary>
        /// Gets authentication header value.
        /// </summary>
        /// <returns>The authentication header value.</returns>
        public Task<string> GetAuthenticationHeaderValueAsync()
        {
            // Header value, IDM token and catalog context all live in the green box vault; only
            // the hmac is kept in the console vault.
            return this.GreenBoxTokenVault.GetAuthenticationHeaderValueAsync();
        }

        /// <summary>
        /// Gets the hmac inside console token valut.
        /// </summary>
        /// <returns>
        /// The hmac.
        /// </returns>
        public Task<string> GetHmacAsync()
        {
            return this.ConsoleTokenVault.GetHmacAsync();
        }

        /// <summary>
        /// Gets the IDM token.
        /// </summary>
        /// <returns>The idm token.</returns>
        public Task<IdmToken> GetIdmTokenAsync()
        {
            return this.GreenBoxTokenVault.GetIdmTokenAsync();
        }

        /// <summary>
        /// Gets the user catalog context.
        /// </summary>
        /// <returns>The user catalog context.</returns>
        public Task<string> GetUserCatalogContextAsync()
        {
            return this.GreenBoxTokenVault.GetUserCatalogContextAsync();
        }

        /// <summary>
        /// Gets a bool which indicates whether the token has expired or not.
        /// </summary>
        /// <returns>The bool value indicating whether the token has expired or not.</returns>
        public async Task<bool> IsTokenExpiredAsync()
        {
            // This awaits without ConfigureAwait(false), unlike the other services, so the rest of
            // the method resumes on the caller's context.
            var idmToken = await this.GetIdmTokenAsync();
            // A missing token or an empty access token counts as expired, so callers treat it the
            // same as a token that needs renewing.
            if (idmToken == null || string.IsNullOrEmpty(idmToken.AccessToken))
            {
                return true;
            }

            // Two minutes in seconds (120): a token is reported expired this long before its
            // actual expiry, so it is not used right as it runs out.
            var bufferTime = 2 * 60;
            // Compares against local time, so ExpiresOn is taken to be local time as well. For
            // example, with 90 seconds left, 90 < 120 and the method returns true.
            var timeLeft = idmToken.ExpiresOn.Subtract(System.DateTime.Now);
            if (timeLeft.TotalSeconds < bufferTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets authentication header value.
        /// </summary>
        /// <param name="authHeaderValue">The authentication header value.</param>
        /// <returns>A Task signifying async operation execution.</returns>
        public Task SetAuthenticationHeaderValueAsync(
           string authHeaderValue)
        {
            return this.GreenBoxTokenVault.SetAuthenticationHeaderValueAsync(authHeaderValue);
        }

        /// <summary>
        /// Sets the hmac inside console token valut.
        /// </summary>
        /// <param name="hmac">The hmac.</param>
        /// <returns>
        /// A Task signifying async operation execution.
        /// </returns>
        public Task SetHmacAsync(string hmac)
        {
            return this.ConsoleTokenVault.SetHmacAsync(hmac);
        }

        /// <summary>
        /// Sets the IDM token.
        /// </summary>
        /// <param name="idmToken">The idmToken.</param>
        /// <returns>A Task signifying async operation execution.</returns>
        public Task SetIdmTokenAsync(
            IdmToken idmToken)
        {
            return this.GreenBoxTokenVault.SetIdmTokenAsync(idmToken);
        }

        /// <summary>
        /// Sets the user catalog context.
        /// </summary>
        /// <param name="userCatalogContextToken">The user catalog context.</param>
        /// <returns>A Task signifying async operation execution.</returns>
        public Task SetUserCatalogContextAsync(
            string userCatalogContextToken)
        {
            return this.GreenBoxTokenVault.SetUserCatalogContextAsync(userCatalogContextToken);
        }

        /// <summary>
        /// Gets security Instruments token asynchronous.
        /// </summary>
        /// <param name="key">Get correct value form token valut using this key.</param>
        /// <returns>Token value which might be needed.</returns>
        public Task<string> GetSecurityInstrumentsAsync(string key)
        {
            // The key selects which stored value is returned from the security instruments vault.
            return this.SecurityInstrumentsTokenVault.GetSecurityInstrumentsAsync(key);
        }

        /// <summary>
        /// Sets the security Instruments token asynchronous.
        /// </summary>
        /// <param name="key">Save the value into token valut using this key.</param>
        /// <param name="value">Token value which need to set.</param>
        /// <returns>A Task signifying async operation execution.</returns>
        public Task SetSecurityInstrumentsAsync(string key, string value)
        {
            return this.SecurityInstrumentsTokenVault.SetSecurityInstrumentsAsync(key, value);
        }

        /// <summary>
        /// Read from the same vault as the IDM token and the user catalog context.
        /// </summary>
        public Task<string> GetExternalIdAsync()
        {
            return this.GreenBoxTokenVault.GetExternalIdAsync();
        }
    }
}
