/*
 * Holds the shared logout, cleanup and token-renewal steps for the concrete authentication
 * services, which supply the one-time-token exchange. Each operation calls the authentication API
 * or the token validator, then updates the GreenBox token vault. Each one catches failures and
 * reports them as a false result instead of throwing. LogoutWithCleanup can also wipe local data
 * while keeping the GreenBox URL, email and database key set. It does this by reading those values
 * before the wipe and writing them back afterwards.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

/// <summary>
/// class containing the logic to authenticate
/// </summary>
public abstract class AuthenticationService : IAuthenticationService
{
    protected ILogger<AuthenticationService> logger { get; }
    protected IAuthenticationApi AuthenticationApi { get; }

    protected IGreenBoxTokenVault GreenBoxTokenVault { get; }

    protected IAppSettings AppSettings { get; }

    protected IWsEndpoints WsEndpoints { get; }
    
    protected IStorageOperations StorageOperations { get; }
    protected IDbConfiguration DbConfiguration { get; }
    protected IWebAccountService WebAccountService { get; }

    private ITokenValidatorService TokenValidatorService { get; }
    
    protected IIntelligentHubDbContextFactory DbContextFactory { get; }

    protected AuthenticationService(
        ILogger<AuthenticationService> logger,
        IAuthenticationApi authenticationApi,
        IGreenBoxTokenVault greenBoxTokenVault,
        IAppSettings appSettings,
        IWsEndpoints wsEndpoints,
        IStorageOperations storageOperations,
        IWebAccountService webAccountService,
        IIntelligentHubDbContextFactory dbContextFactory,
        IDbConfiguration dbConfiguration,
        ITokenValidatorService tokenValidatorService)
    {
        this.logger = logger;
        AuthenticationApi = authenticationApi;
        GreenBoxTokenVault = greenBoxTokenVault;
        AppSettings = appSettings;
        WsEndpoints = wsEndpoints;
        StorageOperations = storageOperations;
        WebAccountService = webAccountService;
        DbContextFactory = dbContextFactory;
        DbConfiguration = dbConfiguration;
        TokenValidatorService = tokenValidatorService;
    }

    #region Public methods and Operators

    /// <summary>
    /// Asynchronously Logout from green box device using service API
    /// </summary>
    public async Task<bool> LogoutFromGreenbox()
    {
        bool loggedOut;
        try
        {
            // The inner catch turns any API failure into false. The finally block still runs the
            // vault calls whether the remote logout succeeded or not.
            try
            {
                loggedOut = await AuthenticationApi.LogoutFromGreenbox().ConfigureAwait(false);
            }
            catch
            {
                loggedOut = false;
            }
        }
        finally
        {
            await GreenBoxTokenVault.SetAuthenticationHeaderValueAsync();
            await GreenBoxTokenVault.SetIdmTokenAsync();
        }

        return loggedOut;
    }

    public async Task<bool> LogoutWithCleanup(bool isRemoveAccount = false)
    {
        bool loggedOut = true;
        try
        {
            if (isRemoveAccount)
            {
                // The URL and email are read before any local files are deleted and are assigned
                // back further down. Those two values therefore come out of the cleanup unchanged.
                string greenboxurl = WsEndpoints.GreenBoxUrl;
                string email = AppSettings.Email;
                await StorageOperations.DeleteAllFilesFromLocal(
                    new List<string>() { DbConfiguration.DbName });
                // The key set is read after the file deletion and is written back both when the
                // database file survived and afterwards. The ClearRepositoriesAsync step only runs
                // when the database file still exists, and it opens its context after the key set
                // has been restored.
                var keySet = await DbConfiguration.GetDbKeySet();

                bool dbFileExist = await StorageOperations.DoesFileExistInLocal(DbConfiguration.DbName);
                if (dbFileExist)
                {
                    await DbConfiguration.SetDbKeySet(keySet);
                    using var db = DbContextFactory.CreateDbContext();
                    await db.ClearRepositoriesAsync();
                }

                await DbConfiguration.SetDbKeySet(keySet);

                WsEndpoints.GreenBoxUrl = greenboxurl;
                AppSettings.Email = email;

                await StorageOperations.DeleteFileFromLocal("logo.jpg");

                await WebAccountService.RemoveWebAccountAsync();
            }

            // These vault calls also run when isRemoveAccount is false, so a plain logout only
            // reaches this part.
            await GreenBoxTokenVault.SetIdmTokenAsync();
            await GreenBoxTokenVault.SetUserCatalogContextAsync();
        }
        catch (Exception ex)
        {
            // Any failure in the cleanup steps is logged under the method name and is not
            // rethrown. Steps after the failing one are skipped.
            logger.LogError(ex, nameof(LogoutWithCleanup));
        }

        return loggedOut;
    }



    public async Task<bool> RenewTokensAsync()
    {
        bool result;
        try
        {
            // forceUccRefresh is set to true, so the validator is asked to refresh the user
            // context cookie as part of the check. The returned tuple holds the IDM token first
            // and the cookie header second.
            var validTokenResult = await TokenValidatorService
                .ValidateTokensAsync(forceUccRefresh: true)
                .ConfigureAwait(false);

            IdmToken? idmToken = validTokenResult.Item1;
            string? uccHeader = validTokenResult.Item2;

            // Renewal counts as successful only when a token is present, its access token is not
            // blank, and the cookie header is not blank. For example, a valid token with an empty
            // header still gives false.
            result = idmToken != null &&
                     !string.IsNullOrWhiteSpace(idmToken.AccessToken) &&
                     !string.IsNullOrWhiteSpace(uccHeader);
        }
        catch
        {
            logger.LogInformation("Refresh Token is not valid. Re-authenticate");
            result = false;
        }

        return result;
    }

    public async Task<bool> RenewUserContextCookie()
    {
        bool result;
        try
        {
            string uccCookie = await AuthenticationApi.GetUserContextCookie().ConfigureAwait(false);
            // The cookie is stored before it is checked, so a blank value is still written to the
            // vault even though the method then returns false.
            await SetUserCatalogContextAsync(uccCookie);
            result = !string.IsNullOrWhiteSpace(uccCookie);
        }
        catch
        {
            logger.LogInformation("UCC Token Refresh fails. Re-authenticate");
            result = false;
        }

        return result;
    }

    internal Task SetUserCatalogContextAsync(string userCatalogContext) =>
        GreenBoxTokenVault.SetUserCatalogContextAsync(userCatalogContext);

    public abstract Task<AuthenticationRegistrationErrorCodes> GetAccessTokenWithOneTimeToken(string oneTimeToken);
    #endregion Public methods and Operators
}
