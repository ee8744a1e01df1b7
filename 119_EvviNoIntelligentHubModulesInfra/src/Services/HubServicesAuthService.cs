/*
 * Exchanges a one-time token for access and refresh tokens through the hub services API and turns
 * the outcome into an AuthenticationRegistrationErrorCodes value instead of throwing. It relies on
 * the base AuthenticationService for the logger, AuthenticationApi and AppSettings. It also keeps
 * its own typed reference to the same API object it passes to the base constructor.
 */
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

public class HubServicesAuthService : AuthenticationService, IHubServicesAuthService
{
    public HubServicesAuthService(ILogger<HubServicesAuthService> logger,
        IHubServicesAuthenticationApi authenticationApi,
        IGreenBoxTokenVault greenBoxTokenVault,
        IAppSettings appSettings,
        IWsEndpoints wsEndpoints,
        IStorageOperations storageOperations,
        IWebAccountService webAccountService,
        IIntelligentHubDbContextFactory dbContextFactory,
        IDbConfiguration dbConfiguration,
        ITokenValidatorService tokenValidatorService) :
        base(logger, authenticationApi, greenBoxTokenVault, appSettings, wsEndpoints, storageOperations, webAccountService, dbContextFactory, dbConfiguration, tokenValidatorService)
    {
        HubServicesAuthenticationApi = authenticationApi;
    }

    private IHubServicesAuthenticationApi HubServicesAuthenticationApi { get; }

    public override async Task<AuthenticationRegistrationErrorCodes> GetAccessTokenWithOneTimeToken(string oneTimeToken)
    {
        // UnknownError stays the result for an empty token response and for any exception not
        // mapped below.
        var errorCode = AuthenticationRegistrationErrorCodes.UnknownError;

        try
        {
            var idmToken = await HubServicesAuthenticationApi.GetAccessAndRefreshToken(oneTimeToken);
            // Success needs a non-null token with a non-blank access token; anything else logs a
            // warning and falls through to UnknownError.
            if (idmToken != null && !string.IsNullOrWhiteSpace(idmToken.AccessToken))
            {
                logger.LogInformation("Valid OTA received.");

                // The user context cookie is fetched before UserLoggedIn is set, so if that call
                // throws the user is not marked as logged in and the exception is mapped by the
                // catches below.
                await AuthenticationApi.GetUserContextCookie();

                // Set user logged in to true.
                AppSettings.UserLoggedIn = true;

                return AuthenticationRegistrationErrorCodes.None;
            }

            logger.LogWarning("OTA is null or empty.");
        }
        catch (UserMismatchException mismatchException)
        { 
            logger.LogError(mismatchException, nameof(GetAccessTokenWithOneTimeToken));
            errorCode = AuthenticationRegistrationErrorCodes.UserMismatch;
        }
        catch (Newtonsoft.Json.JsonReaderException parsingException)
        {
          logger.LogError(parsingException, nameof(GetAccessTokenWithOneTimeToken));
          errorCode = AuthenticationRegistrationErrorCodes.AuthServerTokenizationError;
        }
        catch (InvalidUserCatalogContextTokenException invalidUserCatalogContextTokenException)
        {
            logger.LogError(invalidUserCatalogContextTokenException, nameof(GetAccessTokenWithOneTimeToken));
            errorCode = AuthenticationRegistrationErrorCodes.InvalidUserCatalogContextToken;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, nameof(GetAccessTokenWithOneTimeToken));
        }

        return errorCode;
    }
}
