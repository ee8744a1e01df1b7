using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.Sdk.Security;

namespace EvviNo.Hub.Sdk.GreenBox.Security;
/// <summary>
/// Wraps ITokenVault under fixed keys. For every setter, null removes the entry and any other value
/// overwrites it.
/// </summary>
public class GreenBoxTokenVault : IGreenBoxTokenVault
{
    private const string ExternalIdKey = "vIDM-ExternalId";
    private const string UserCatalogContextKey = "GB-UserCatalogContext";
    private const string VidmGetAuthenticationHeaderValueKey = "vIDM-GetAuthenticationHeaderValueKey";
    private const string VidmTokenKey = "vIDM-HznToken";

    public GreenBoxTokenVault(ILogger<GreenBoxTokenVault> logger, ITokenVault tokenVault)
    {
        Validator.ValidateObject(logger, nameof(logger));
        Logger = logger;

        Validator.ValidateObject(tokenVault, nameof(tokenVault));
        TokenVault = tokenVault;
    }

    private ILogger<GreenBoxTokenVault> Logger { get; }

    private ITokenVault TokenVault { get; }

    /// <summary>
    /// Gets the authentication header value.
    /// </summary>
    /// <returns>the authentication header value.</returns>
    public async Task<string> GetAuthenticationHeaderValueAsync()
    {
        string rawIdmToken = await TokenVault.GetAsync(VidmGetAuthenticationHeaderValueKey);
        // A missing entry reads as an empty string, never null.
        return rawIdmToken ?? string.Empty;
    }

    /// <summary>
    /// Gets the external identifier.
    /// </summary>
    /// <returns>the external identifier.</returns>
    public async Task<string> GetExternalIdAsync()
    {
        string rawIdmToken = await TokenVault.GetAsync(ExternalIdKey);
        return rawIdmToken ?? string.Empty;
    }

    /// <summary>
    /// Gets the idm token.
    /// </summary>
    /// <returns>the idm token.</returns>
    /// <exception cref="Exception">When any. Logged, then re-thrown.</exception>
    public async Task<IdmToken> GetIdmTokenAsync()
    {
        // Stays null when the stored JSON is empty, so callers must handle a null token.
        IdmToken idmToken = null;
        try
        {
            string rawIdmToken = await TokenVault.GetAsync(VidmTokenKey);
            // An absent entry becomes an empty string, which deserializes to null instead of
            // throwing.
            rawIdmToken ??= string.Empty;

            idmToken = JsonConvert.DeserializeObject<IdmToken>(rawIdmToken);
        }
        catch (Exception exception)
        {
            Logger.LogCritical(exception, "Exception");
            throw;
        }

        return idmToken;
    }

    /// <summary>
    /// Gets the user catalog context.
    /// </summary>
    /// <returns>the token.</returns>
    public async Task<string> GetUserCatalogContextAsync()
    {
        string rawUserCatalogContextToken = await TokenVault.GetAsync(UserCatalogContextKey);
        return rawUserCatalogContextToken ?? string.Empty;
    }

    /// <summary>
    /// Sets the authentication header value asynchronous.
    /// </summary>
    /// <param name="authenticationHeaderValue">The authentication header value.</param>
    public async Task SetAuthenticationHeaderValueAsync(string authenticationHeaderValue)
    {
        // Null clears the stored value; an empty string is still stored as a value.
        if (authenticationHeaderValue is null)
        {
            await TokenVault.RemoveAsync(VidmGetAuthenticationHeaderValueKey);
        }
        else
        {
            await TokenVault.UpdateAsync(VidmGetAuthenticationHeaderValueKey, authenticationHeaderValue);
        }
    }

    /// <summary>
    /// Sets the external identifier.
    /// </summary>
    /// <param name="externalId">The external identifier.</param>
    public async Task SetExternalIdAsync(string externalId)
    {
        if (externalId is null)
        {
            await TokenVault.RemoveAsync(ExternalIdKey);
        }
        else
        {
            await TokenVault.UpdateAsync(ExternalIdKey, externalId);
        }
    }

    /// <summary>
    /// Sets the idm token asynchronous.
    /// </summary>
    /// <param name="vidmToken">The idm token.</param>
    /// <exception cref="Exception">When any. Logged, then re-thrown.</exception>
    public async Task SetIdmTokenAsync(IdmToken vidmToken)
    {
        try
        {
            if (vidmToken is null)
            {
                await TokenVault.RemoveAsync(VidmTokenKey);
            }
            else
            {
                // SavedTime is serialized too, so expiry checks after a reload use the original
                // save time.
                string rawIdmToken = JsonConvert.SerializeObject(vidmToken);
                await TokenVault.UpdateAsync(VidmTokenKey, rawIdmToken);
            }
        }
        catch (Exception exception)
        {
            Logger.LogCritical(exception, "Exception");
            throw;
        }
    }

    /// <summary>
    /// Sets the user catalog context.
    /// </summary>
    /// <param name="userCatalogContextToken">The token.</param>
    public async Task SetUserCatalogContextAsync(string userCatalogContextToken)
    {
        if (userCatalogContextToken is null)
        {
            await TokenVault.RemoveAsync(UserCatalogContextKey);
        }
        else
        {
            await TokenVault.UpdateAsync(UserCatalogContextKey, userCatalogContextToken);
        }
    }
}
