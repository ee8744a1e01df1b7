/*
 * Returns the stored IdM token and user catalog context, renewing them first when a refresh token
 * exists and the access token is blank or has under 120 seconds left. Renewal runs under one
 * static semaphore and re-checks the stored token before it asks the authentication API for a new
 * one. The new access token goes into an HZN cookie, either on the client's Cookie header or in
 * the base handler's cookie container. A fresh user catalog context is then fetched over that same
 * client.
 */
using System.Net;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.GreenBox.Extensions;
using EvviNo.Hub.Sdk.GreenBox.Security;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Services;

public class TokenValidatorService : ITokenValidatorService
{
    private const string HZN = "HZN";

    /// <summary>
    /// The semaphore is static with a count of one, so only one refresh runs at a time across every
    /// instance of this service.
    /// </summary>
    private static SemaphoreSlim ss = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Extra cookies appended to the Cookie header during a refresh; they are used only when the
    /// base handler has UseCookies set to false.
    /// </summary>
    public Dictionary<string, Cookie> Cookies { get; } = new Dictionary<string, Cookie>();

    public TokenValidatorService(IGreenBoxTokenVault tokenVault, IGreenBoxEndpoints endpoints, IGreenBoxSettings settings, ISystemInfo systemInfo, IAuthenticationApiFactory authenticationApiFactory)
    {
        Validator.ValidateObject(tokenVault, nameof(tokenVault));
        Validator.ValidateObject(endpoints, nameof(endpoints));
        Validator.ValidateObject(authenticationApiFactory, nameof(authenticationApiFactory));
        Validator.ValidateObject(settings, nameof(settings));

        Validator.ValidateObject(systemInfo, nameof(systemInfo));

        TokenVault = tokenVault;
        GreenBoxEndpoints = endpoints;
        AuthenticationApiFactory = authenticationApiFactory;
        Settings = settings;
        SystemInfo = systemInfo;
    }

    private string CookieText => "Cookie";

    private IGreenBoxSettings Settings { get; }

    private IGreenBoxTokenVault TokenVault { get; }

    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    private IAuthenticationApiFactory AuthenticationApiFactory { get; }

    private ISystemInfo SystemInfo { get; }

    /// <summary>
    /// Refreshes the access token if needed and returns the token.
    /// </summary>
    /// <returns>An IdmToken</returns>
    public async Task<(IdmToken?, string)> ValidateTokensAsync(HttpMessageHandler httpMessageHandler)
    {
        IdmToken idmToken = await TokenVault.GetIdmTokenAsync();
        string userCatalogContext = await TokenVault.GetUserCatalogContextAsync();
        // Refreshes only with a non-blank refresh token and a blank or nearly expired access
        // token. For example, a token saved at 10:00:00 with ExpiresIn 3600 has 90 seconds left at
        // 10:58:30, so it is refreshed. A null token skips the refresh and returns null with the
        // stored context.
        if (!string.IsNullOrWhiteSpace(idmToken?.RefreshToken) && (string.IsNullOrWhiteSpace(idmToken?.AccessToken) || (idmToken?.ExpiresOn.Subtract(System.DateTime.Now).TotalSeconds < 120)))
        {
            // Add a long running task so we don't block the thread waiting for validation to resolve if it triggers the expired access token flow in HZN-EX.
            var idmUserCatalogTuple = await Task.Factory.StartNew(() =>
                                                    this.AttemptRefreshAsync(httpMessageHandler), TaskCreationOptions.LongRunning).Unwrap();
            idmToken = idmUserCatalogTuple.Item1;
            userCatalogContext = idmUserCatalogTuple.Item2;
        }

        return (idmToken, userCatalogContext);
    }

    private async Task<(IdmToken, string)> AttemptRefreshAsync(HttpMessageHandler httpMessageHandler)
    {
        try
        {
            await ss.WaitAsync();
            var userCatalogContext = string.Empty;
            // Reads the token again after the wait, so a refresh just finished by the previous
            // holder is returned without renewing twice.
            var idmToken = await TokenVault.GetIdmTokenAsync();
            // Check if token is not expired first
            if (!string.IsNullOrWhiteSpace(idmToken?.AccessToken) && (idmToken.ExpiresOn.Subtract(System.DateTime.Now).TotalSeconds >= 120))
            {
                // if it is not expired return the original token
                userCatalogContext = await TokenVault.GetUserCatalogContextAsync();
                return (idmToken, userCatalogContext);
            }

            var authenticationApi = AuthenticationApiFactory.GetAuthenticationApi();
            // The new client wraps the caller's handler, so the renewal call and the later
            // user-context call share its cookie handling.
            var httpClient = new HttpClient(httpMessageHandler);
            idmToken = await authenticationApi.RenewAccessTokenAsync(httpClient);

            // A null handler skips both cookie branches, so no HZN cookie is set.
            HttpClientHandler? clientHandler = httpMessageHandler.GetBaseHttpClientHandler();
            // Built from the device UDID, the upper-cased device family and the Idp setting; only
            // the cookie-container branch uses this URL.
            var cookieUrl = new Uri(GreenBoxEndpoints.GenerateUserContextCookieUrl(Settings.Udid, SystemInfo.DeviceFamily.ToString().ToUpper(), Settings.Idp) ?? string.Empty);
            if (clientHandler?.UseCookies == false)
            {
                bool addHzncookie = true;
                // TryGetValues leaves the list null when there is no Cookie header, so an empty
                // list is used instead.
                httpClient.DefaultRequestHeaders.TryGetValues(this.CookieText, out var cookielist);
                var cookieHeaders = new List<string>(cookielist ?? new List<string>());
                for (int i = 0; i < cookieHeaders.Count; i++)
                {
                    var (cookieKey, _, _) = cookieHeaders[i].GetCookieNameValue();
                    if (cookieKey == HZN)
                    {
                        // The break makes this loop run at most once, so an existing HZN entry is
                        // overwritten only when the new access token is non-blank.
                        while (!string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                        {
                            cookieHeaders[i] = $"{HZN}={idmToken.AccessToken}";
                            break;
                        }

                        // Any existing HZN entry, whether updated or not, stops a second one from
                        // being added below.
                        addHzncookie = false;
                    }
                }

                while (addHzncookie)
                {
                    {
                        if (!string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                        {
                            cookieHeaders.Add($"{HZN}={idmToken?.AccessToken}");
                        }

                        break;
                    }
                }

                // Add all static cookies
                foreach (var cookie in this.Cookies.Values)
                {
                    // Static cookies are appended after HZN without checking for names already in
                    // the header.
                    cookieHeaders.Add($"{cookie.Name}={cookie.Value}");
                }

                // Removing the header before adding it replaces the whole Cookie header instead of
                // adding values to it.
                httpClient.DefaultRequestHeaders.Remove(this.CookieText);
                httpClient.DefaultRequestHeaders.Add(this.CookieText, cookieHeaders.AsEnumerable());
            }
            else if (clientHandler != null)
            {
                var cookieCollection = clientHandler.CookieContainer.GetCookies(cookieUrl);

                while (!string.IsNullOrWhiteSpace(idmToken?.AccessToken))
                {
                    if (cookieCollection[HZN] == null)
                    {
                        // A new HZN cookie gets path / and the cookie URL's host.
                        cookieCollection.Add(new Cookie(HZN, idmToken?.AccessToken, "/", cookieUrl?.Host));
                    }
                    else
                    {
                        cookieCollection[HZN].Value = idmToken?.AccessToken;
                    }

                    break;
                }

                clientHandler.CookieContainer.Add(new Uri(cookieUrl?.Scheme + "://" + cookieUrl?.Host), cookieCollection);
            }

            // Fetched after the cookie update, so this request carries the renewed token's cookie.
            userCatalogContext = await authenticationApi.GetUserContextCookie(httpClient);

            return (idmToken!, userCatalogContext!);
        }
        finally
        {
            // Released on every exit path, including the early return for a token that is still
            // valid.
            ss.Release();
        }
    }
}
