using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.Sdk.Security;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Security
{
    /// <summary>
    /// Class for handling reading/writing vIDM token related values for the app in <see cref="ITokenVault"/>
    /// </summary>
    public class GreenBoxTokenVault : IGreenBoxTokenVault
    {
        /// <summary>
        /// Token key for team id
        /// </summary>
        private const string ExternalIdKey = "vIDM-ExternalId";

        /// <summary>
        /// Token key for user catalog context
        /// </summary>
        private const string UserCatalogContextKey = "GB-UserCatalogContext";

        /// <summary>
        /// Token key for vIDM authentication header value
        /// </summary>
        private const string VidmGetAuthenticationHeaderValueKey = "vIDM-GetAuthenticationHeaderValueKey";

        /// <summary>
        /// Token key for vIDM library token
        /// </summary>
        private const string VidmTokenKey = "vIDM-HznToken";

        /// <summary>
        /// Provides instance of <see cref="GreenBoxTokenVault"/>
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger{GreenBoxTokenVault}"/>.</param>
        /// <param name="tokenVault">An instance of <see cref="ITokenVault"/>.</param>
        public GreenBoxTokenVault(ILogger<GreenBoxTokenVault> logger, ITokenVault tokenVault)
        {
            // Both dependencies are checked before anything is stored, so a half-built instance is
            // never left with a missing vault or logger.
            Validator.ValidateObject(logger, nameof(logger));
            this.Logger = logger;

            Validator.ValidateObject(tokenVault, nameof(tokenVault));
            this.TokenVault = tokenVault;
        }

        /// <summary>
        /// Gets the values <see cref="ILogger"/>
        /// </summary>
        private ILogger<GreenBoxTokenVault> Logger { get; }

        /// <summary>
        /// Gets the value of <see cref="ITokenVault"/>
        /// </summary>
        private ITokenVault TokenVault { get; }

        /// <summary>
        /// Gets the value of <see cref="VidmGetAuthenticationHeaderValueKey"/>
        /// </summary>
        /// <returns>auth header cached value.</returns>
        public async Task<string> GetAuthenticationHeaderValueAsync()
        {
            // A missing key comes back from the vault as null and is turned into an empty string,
            // so callers never receive null and cannot tell "absent" apart from "stored empty".
            var tokenValue = await this.TokenVault.GetAsync(VidmGetAuthenticationHeaderValueKey).ConfigureAwait(false);
            return tokenValue ?? string.Empty;
        }

        /// <summary>
        /// Gets the value of <see cref="ExternalIdKey"/>
        /// </summary>
        /// <returns>external id cached value.</returns>
        public async Task<string> GetExternalIdAsync()
        {
            // Same rule as the header value: an absent external id reads as an empty string rather
            // than null.
            var tokenValue = await this.TokenVault.GetAsync(ExternalIdKey).ConfigureAwait(false);
            return tokenValue ?? string.Empty;
        }

        /// <summary>
        /// Gets the value of <see cref="VidmTokenKey"/>
        /// </summary>
        /// <returns>idm token cached value.</returns>
        public async Task<IdmToken?> GetIdmTokenAsync()
        {
            IdmToken? vidmToken = null;
            try
            {
                // The token is kept as a JSON string; a missing key deserializes from an empty
                // string, which Newtonsoft.Json turns into a null token instead of throwing.
                var tokenValue = await this.TokenVault.GetAsync(VidmTokenKey).ConfigureAwait(false);
                vidmToken = JsonConvert.DeserializeObject<IdmToken>(tokenValue ?? string.Empty);
            }
            catch (Exception ex)
            {
                // Failures such as malformed stored JSON are logged at critical level and then
                // rethrown, so callers still see the original exception.
                Logger.LogCritical(ex, "Exception");
                throw;
            }

            return vidmToken;
        }

        /// <summary>
        /// Gets the value of <see cref="UserCatalogContextKey"/>
        /// </summary>
        /// <returns>user catalog context cached value.</returns>
        public async Task<string> GetUserCatalogContextAsync()
        {
            // An absent user catalog context also reads as an empty string.
            var tokenValue = await this.TokenVault.GetAsync(UserCatalogContextKey).ConfigureAwait(false);
            return tokenValue ?? string.Empty;
        }

        /// <summary>
        /// Removes the <see cref="VidmGetAuthenticationHeaderValueKey"/> token or sets it with the provided value.
        /// </summary>
        /// <param name="authenticationHeaderValue">A nullable authentication header value.</param>
        /// <returns>A <see cref="Task"/></returns>
        public async Task SetAuthenticationHeaderValueAsync(string? authenticationHeaderValue)
        {
            // Passing null clears the key rather than storing a null, while an empty string is
            // stored as a value. This is how sign-out wipes the entry.
            if (authenticationHeaderValue == null)
            {
                await this.TokenVault.RemoveAsync(VidmGetAuthenticationHeaderValueKey).ConfigureAwait(false);
                return;
            }

            await this.TokenVault.UpdateAsync(VidmGetAuthenticationHeaderValueKey, authenticationHeaderValue).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the <see cref="ExternalIdKey"/> token or sets it with the provided value.
        /// </summary>
        /// <param name="externalId">A nullable team id.</param>
        /// <returns>A <see cref="Task"/></returns>
        public async Task SetExternalIdAsync(string? externalId)
        {
            // Null removes the external id, and any other string, including an empty one,
            // overwrites it.
            if (externalId == null)
            {
                await this.TokenVault.RemoveAsync(ExternalIdKey).ConfigureAwait(false);
                return;
            }

            await this.TokenVault.UpdateAsync(ExternalIdKey, externalId).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes or updates the <see cref="VidmTokenKey"/> token vault val
        /// </summary>
        /// <param name="vidmToken">The widm token that needs to be stored in tokenvault</param>
        /// <returns>The resulting <see cref="Task"/></returns>
        public async Task SetIdmTokenAsync(IdmToken? vidmToken)
        {
            try
            {
                // A null token removes the stored entry; on the read side that appears as a null
                // token again.
                if (vidmToken == null)
                {
                    await this.TokenVault.RemoveAsync(VidmTokenKey).ConfigureAwait(false);
                    return;
                }

                // The token is written in the same JSON form that GetIdmTokenAsync reads back, so
                // any change to the format has to be made in both places.
                var serializedToken = JsonConvert.SerializeObject(vidmToken);
                await this.TokenVault.UpdateAsync(VidmTokenKey, serializedToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogCritical(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Removes <see cref="UserCatalogContextKey"/> token or sets it with the provided value.
        /// </summary>
        /// <param name="userCatalogContextToken">A nullable token value</param>
        /// <returns>The resulting Task</returns>
        public async Task SetUserCatalogContextAsync(string? userCatalogContextToken)
        {
            // Null clears the user catalog context, and any other value replaces it.
            if (userCatalogContextToken == null)
            {
                await this.TokenVault.RemoveAsync(UserCatalogContextKey).ConfigureAwait(false);
                return;
            }

            await this.TokenVault.UpdateAsync(UserCatalogContextKey, userCatalogContextToken).ConfigureAwait(false);
        }
    }
}
