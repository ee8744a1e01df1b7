/*
 * Builds the sign-in URLs for the identity manager web flow and turns codes from that flow into a
 * signed-in state kept in app settings. GetAuthenticationUriString combines the device id, the OS
 * details and the stored email into a base URL, and the two Create methods add query parameters to
 * it. The activation methods call Activation and then GetAccessToken on the API.
 * GetAccessTokenAndUcc and GetUserContextCookie then fetch the user context cookie and the user
 * profile, store the profile and set UserLoggedIn. Failures are not thrown to callers: they are
 * logged and mapped to an AuthenticationRegistrationErrorCodes value, with InvalidActivationCode
 * as the fallback.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// Extends AuthenticationService, which supplies the AppSettings, WsEndpoints,
    /// AuthenticationApi, GreenBoxTokenVault and logger members used below.
    /// </summary>
    public class VidmAuthenticationService : AuthenticationService, IVidmAuthenticationService
    {
        /// <summary>
        /// Name of the query parameter that marks the device enrollment flow; the URL methods below
        /// append it with the value true.
        /// </summary>
        public const string EnrollmentFlow = "isDeviceEnrollmentFlow";

        public VidmAuthenticationService(
            ILogger<VidmAuthenticationService> logger,
            IVidmAuthenticationApi authenticationApi,
            IGreenBoxTokenVault greenBoxTokenVault,
            IAppSettings appSettings,
            IWsEndpoints wsEndpoints,
            IStorageOperations storageOperations,
            IWebAccountService webAccountService,
            IIntelligentHubDbContextFactory dbContextFactory,
            IDbConfiguration dbConfiguration,
            ISystemInfo systemInfo,
            IUserInfoService userInfoService,
            ITokenValidatorService tokenValidatorService)
            : base(
                  logger,
                  authenticationApi,
                  greenBoxTokenVault,
                  appSettings,
                  wsEndpoints,
                  storageOperations,
                  webAccountService,
                  dbContextFactory,
                  dbConfiguration,
                  tokenValidatorService)
        {
            // Only the two dependencies this class adds are checked here; the rest go straight to
            // the base constructor.
            Validator.ValidateObject(systemInfo, nameof(systemInfo));
            Validator.ValidateObject(userInfoService, nameof(userInfoService));

            SystemInfo = systemInfo;
            UserInfoService = userInfoService;
            // The API object is also kept under its Vidm-specific interface for the activation,
            // token exchange and external id calls.
            this.VidmAuthenticationApi = authenticationApi;
        }

        private ISystemInfo SystemInfo { get; }

        private IUserInfoService UserInfoService { get; }

        private IVidmAuthenticationApi VidmAuthenticationApi { get; }

        private string GetAuthenticationUriString()
        {
            // The device fields are read from the stored Udid and from SystemInfo on each call, so
            // a change in either shows in the next URL built.
            var userDeviceUri = new UserDevice()
            {
                DeviceId = this.AppSettings.Udid,
                OSName = this.SystemInfo.OsName,
                OSFamily = this.SystemInfo.DeviceFamily,
                OSVersion = this.SystemInfo.OsVersion,
                MachineName = this.SystemInfo.MachineName
            };

            // A new default settings object is created on each call and passed to
            // GenerateVidmAuthUrl with the device data and the stored email.
            var idmSettings = new VidmOAuthSettings();
            return this.WsEndpoints.GenerateVidmAuthUrl(userDeviceUri, idmSettings, this.AppSettings.Email);
        }

        /// <inheritdoc/>
        public Task<Uri> CreateAuthenticationUri()
        {
            try
            {
                var uri = this.GetAuthenticationUriString();
                // Unlike CreateAuthenticationWithExistingUser, this always marks the flow as
                // device enrollment and adds no domain or user name.
                uri += "&isDeviceEnrollmentFlow=true";
                this.logger.LogInformation("Here is the vidmUrl {vidmUrl}", uri);
                // A malformed string makes the Uri constructor throw; the catch below logs it, so
                // the caller gets null instead of an exception.
                return Task.FromResult(new Uri(uri));
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.CreateAuthenticationUri));
            }

            // Reached only after an exception, so callers must handle a null Uri.
            return Task.FromResult<Uri>(null);
        }

        /// <inheritdoc/>
        public Task<Uri> CreateAuthenticationWithExistingUser(bool isDeviceEnrollmentFlow = false)
        {
            try
            {
                var uri = this.GetAuthenticationUriString();
                // Domain and user name are added only when both are set; if either is blank, the
                // URL carries neither. Each value is escaped, so domain "CORP" and user "a b" give
                // "&domain=CORP&u=a%20b".
                if (!string.IsNullOrEmpty(this.AppSettings.LBUSUserDomain) && !string.IsNullOrEmpty(this.AppSettings.LBUSUserName))
                {
                    uri = $"{uri}{"&domain="}{Uri.EscapeDataString(this.AppSettings.LBUSUserDomain)}{"&u="}{Uri.EscapeDataString(this.AppSettings.LBUSUserName)}";
                }

                // The enrollment flag goes after the user parameters, so with every option set the
                // URL ends in "&domain=…&u=…&isDeviceEnrollmentFlow=true".
                if (isDeviceEnrollmentFlow)
                {
                    uri += "&isDeviceEnrollmentFlow=true";
                }

                this.logger.LogInformation("Here is the vidmUrl {vidmUrl}", uri);
                return Task.FromResult(new Uri(uri));
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.CreateAuthenticationWithExistingUser));
            }

            return Task.FromResult<Uri>(null);
        }

        /// <inheritdoc/>
        public async Task<AuthenticationRegistrationErrorCodes> GetAccessTokenAndUcc(string code, string activationCode)
        {
            try
            {
                // Activation has to come first because its response is an input to the token
                // request.
                var activationResponse = await this.VidmAuthenticationApi.Activation(code, activationCode);

                // A null activation response or a blank token falls through to
                // InvalidActivationCode, the same code as an unmapped exception.
                if (activationResponse != null)
                {
                    var idmToken = await this.VidmAuthenticationApi.GetAccessToken(code, activationCode, activationResponse);

                    if (idmToken != null && !string.IsNullOrWhiteSpace(idmToken.AccessToken))
                    {
                        // The user context cookie is requested only after a non-blank access token
                        // exists, and before the user profile is fetched.
                        await this.AuthenticationApi.GetUserContextCookie();

                        var userInfo = await this.UserInfoService.GetUserInfoAsync();
                        // UserInfo is stored before its email is read. A null profile throws on
                        // the next check and ends as InvalidActivationCode.
                        this.AppSettings.UserInfo = userInfo;

                        // Load parses the raw access token. Any exception from it is mapped by the
                        // catch blocks below, with a JsonReaderException becoming
                        // AuthServerTokenizationError.
                        var tokenValidated = new JsonWebToken();
                        tokenValidated.Load(idmToken.AccessToken);

                        if (!string.IsNullOrEmpty(userInfo.EmailAddress))
                        {
                            tokenValidated.Email = userInfo.EmailAddress;
                        }

                        // UserLoggedIn is set only on this success path; every error return leaves
                        // it unchanged.
                        this.AppSettings.UserLoggedIn = true;
                        return AuthenticationRegistrationErrorCodes.None;
                    }
                }
            }
            catch (UserMismatchException userMisMatchException)
            {
                this.logger.LogError(userMisMatchException, nameof(this.GetAccessTokenAndUcc));
                // The three specific exception types each map to their own code; any other
                // exception is logged and falls through to the final return.
                return AuthenticationRegistrationErrorCodes.UserMismatch;
            }
            catch (JsonReaderException jsonReaderException)
            {
                this.logger.LogError(jsonReaderException, nameof(this.GetAccessTokenAndUcc));
                return AuthenticationRegistrationErrorCodes.AuthServerTokenizationError;
            }
            catch (InvalidUserCatalogContextTokenException invalidUserCatalogContextTokenException)
            {
                this.logger.LogError(invalidUserCatalogContextTokenException, nameof(this.GetAccessTokenAndUcc));
                return AuthenticationRegistrationErrorCodes.InvalidUserCatalogContextToken;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.GetAccessTokenAndUcc));
            }

            // Reached after an unmapped exception, a null activation response, or a null or blank
            // token.
            return AuthenticationRegistrationErrorCodes.InvalidActivationCode;
        }

        /// <inheritdoc/>
        public async Task<AuthenticationRegistrationErrorCodes> GetAccessToken(string code, string activationCode)
        {
            // Runs the same activation and token steps as GetAccessTokenAndUcc and maps errors the
            // same way, but it stops at the token check: no cookie, no user profile, and
            // UserLoggedIn is left untouched.
            try
            {
                var activationResponse = await this.VidmAuthenticationApi.Activation(code, activationCode);

                if (activationResponse != null)
                {
                    var idmToken = await this.VidmAuthenticationApi.GetAccessToken(code, activationCode, activationResponse);

                    if (idmToken != null && !string.IsNullOrWhiteSpace(idmToken.AccessToken))
                    {
                        return AuthenticationRegistrationErrorCodes.None;
                    }
                }
            }
            catch (UserMismatchException userMisMatchException)
            {
                this.logger.LogError(userMisMatchException, nameof(this.GetAccessToken));
                return AuthenticationRegistrationErrorCodes.UserMismatch;
            }
            catch (JsonReaderException jsonReaderException)
            {
                this.logger.LogError(jsonReaderException, nameof(this.GetAccessToken));
                return AuthenticationRegistrationErrorCodes.AuthServerTokenizationError;
            }
            catch (InvalidUserCatalogContextTokenException invalidUserCatalogContextTokenException)
            {
                this.logger.LogError(invalidUserCatalogContextTokenException, nameof(this.GetAccessToken));
                return AuthenticationRegistrationErrorCodes.InvalidUserCatalogContextToken;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.GetAccessToken));
            }

            return AuthenticationRegistrationErrorCodes.InvalidActivationCode;
        }

        /// <inheritdoc/>
        public async Task<AuthenticationRegistrationErrorCodes> GetUserContextCookie()
        {
            try
            {
                // Uses the idm token already stored in the vault instead of running activation.
                // Ws1AccessService calls this when the stored user catalog context is empty.
                var idmToken = await this.GreenBoxTokenVault.GetIdmTokenAsync().ConfigureAwait(false);

                // With no stored token or a blank one, no call is made and the result is
                // InvalidActivationCode.
                if (idmToken != null && !string.IsNullOrWhiteSpace(idmToken.AccessToken))
                {
                    await this.AuthenticationApi.GetUserContextCookie().ConfigureAwait(false);

                    var userInfo = await this.UserInfoService.GetUserInfoAsync().ConfigureAwait(false);
                    // If the profile is null, it is stored here and then throws at the
                    // EmailAddress check, which ends as InvalidActivationCode.
                    this.AppSettings.UserInfo = userInfo;

                    var tokenValidated = new JsonWebToken();
                    tokenValidated.Load(idmToken.AccessToken);

                    if (!string.IsNullOrEmpty(userInfo.EmailAddress))
                    {
                        tokenValidated.Email = userInfo.EmailAddress;
                    }

                    // As in GetAccessTokenAndUcc, UserLoggedIn is set only when the cookie, the
                    // profile and the token parsing all succeed.
                    this.AppSettings.UserLoggedIn = true;
                    return AuthenticationRegistrationErrorCodes.None;
                }
            }
            catch (UserMismatchException userMisMatchException)
            {
                this.logger.LogError(userMisMatchException, nameof(this.GetUserContextCookie));
                return AuthenticationRegistrationErrorCodes.UserMismatch;
            }
            catch (JsonReaderException jsonReaderException)
            {
                this.logger.LogError(jsonReaderException, nameof(this.GetUserContextCookie));
                return AuthenticationRegistrationErrorCodes.AuthServerTokenizationError;
            }
            catch (InvalidUserCatalogContextTokenException invalidUserCatalogContextTokenException)
            {
                this.logger.LogError(invalidUserCatalogContextTokenException, nameof(this.GetUserContextCookie));
                return AuthenticationRegistrationErrorCodes.InvalidUserCatalogContextToken;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.GetUserContextCookie));
            }

            return AuthenticationRegistrationErrorCodes.InvalidActivationCode;
        }

        /// <inheritdoc/>
        public override async Task<AuthenticationRegistrationErrorCodes> GetAccessTokenWithOneTimeToken(string oneTimeToken)
        {
            // The one-time token is exchanged for a code, that code is activated as a suite token,
            // and the returned code pair goes to GetAccessToken.
            try
            {
                // A blank exchange result stops here with InvalidOneTimeToken, before any
                // activation call.
                var code = await this.VidmAuthenticationApi.OneTimeTokenExchange(oneTimeToken);

                if (string.IsNullOrWhiteSpace(code))
                {
                    return AuthenticationRegistrationErrorCodes.InvalidOneTimeToken;
                }

                // A null activation response throws on the next line and ends as
                // InvalidActivationCode.
                var oauthActivationResponse = await this.VidmAuthenticationApi.ActivateWithSuiteToken(code);

                // GetAccessToken maps its own errors, so only failures in the exchange or the
                // activation reach the catches below. Its result is returned unchanged, which
                // means this path fetches no cookie and does not set UserLoggedIn.
                return await this.GetAccessToken(oauthActivationResponse.Code, oauthActivationResponse.ActivationCode);
            }
            catch (InvalidSuiteTokenException invalidSuiteTokenException)
            {
                // A rejected suite token gets its own code, InvalidSuiteToken; every other
                // exception falls to InvalidActivationCode.
                this.logger.LogError(invalidSuiteTokenException, nameof(this.GetAccessTokenWithOneTimeToken));
                return AuthenticationRegistrationErrorCodes.InvalidSuiteToken;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.GetAccessTokenWithOneTimeToken));
            }

            return AuthenticationRegistrationErrorCodes.InvalidActivationCode;
        }

        /// <inheritdoc/>
        public async Task<string> GetExternalId()
        {
            try
            {
                // Any failure yields an empty string instead of an exception, so the caller's flow
                // goes on.
                return await this.VidmAuthenticationApi.GetExternalId().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, nameof(this.GetExternalId));
                // ignore the exception as this is not very critical for the current flow 
            }

            return string.Empty;
        }

        public async Task<System.Collections.Generic.List<string>> GetDomainOgMapping()
        {
            // There is no try/catch here, so unlike GetExternalId, exceptions from the API reach
            // the caller.
            return await this.VidmAuthenticationApi.GetDomainOgMapping().ConfigureAwait(false);
        }
    }
}
