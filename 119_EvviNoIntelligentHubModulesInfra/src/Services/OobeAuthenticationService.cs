/*
 * Detects an app launch through a URI whose host is oobe and, when the token service holds no
 * access token and this is not a relaunch, sets endpoints from the URI query and starts a
 * one-time-token sign-in. The sign-in runs through the authentication service from the factory.
 * Its Task is turned into an observable whose result is published as
 * OobeAuthenticationCompletedEvent, so callers learn the outcome from the messenger.
 * VerifyAndStartOobeAuthenticationAsync returns as soon as the sign-in is started, and Dispose
 * releases the stored subscription.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Http.Extension;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using System.Reactive.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

public class OobeAuthenticationService : IOobeAuthenticationService, IDisposable
{
    private bool disposedValue;
    /// <summary>
    /// Holds the subscription from the latest StartOobeAuthentication call; a later call replaces
    /// this reference.
    /// </summary>
    private IDisposable? authenticationServiceSubscription;

    public OobeAuthenticationService(ILogger<OobeAuthenticationService> logger,
        IAuthenticationServiceFactory authenticationServiceFactory,
        IAppSettings appSettings,
        ITokenService tokenService,
        IWsEndpoints wsEndpoints,
        IMessenger messenger)
    {
        Validator.ValidateObject(logger, nameof(logger));
        this.logger = logger;

        Validator.ValidateObject(authenticationServiceFactory, nameof(authenticationServiceFactory));
        AuthenticationServiceFactory = authenticationServiceFactory;

        Validator.ValidateObject(appSettings, nameof(appSettings));
        AppSettings = appSettings;

        Validator.ValidateObject(tokenService, nameof(tokenService));
        TokenService = tokenService;

        Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
        WorkspaceEndpoints = wsEndpoints;

        Validator.ValidateObject(messenger, nameof(messenger));
        Messenger = messenger;
    }

    private IAppSettings AppSettings { get; }

    private IAuthenticationServiceFactory AuthenticationServiceFactory { get; }

    private IMessenger Messenger { get; }

    private ILogger<OobeAuthenticationService> logger { get; }

    private string OobeHostKey => "oobe";

    private ITokenService TokenService { get; }

    private IWsEndpoints WorkspaceEndpoints { get; }


    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method  
        Dispose(true);
    }

    /// <summary>
    /// Verify and start oobe authentication.
    /// </summary>
    /// <param name="launchUri">Launch Uri which contains oobe data parameters</param>
    /// <returns>True: if oobe parameters are passed in launch uri false otherwise</returns>
    public async Task<bool> VerifyAndStartOobeAuthenticationAsync(System.Uri? launchUri)
    {
        var hasLaunchUri = launchUri != null && !string.IsNullOrWhiteSpace(launchUri.AbsoluteUri);
        // The checks short-circuit in order, so the token service is queried only when a launch
        // URI exists; an existing access token, a different host or a relaunch all lead to false.
        if (hasLaunchUri &&
            string.IsNullOrWhiteSpace((await TokenService?.GetIdmTokenAsync())?.AccessToken) &&
            launchUri!.Host == OobeHostKey &&
            AppSettings.IsReLaunch == false)
        {
            // A URI with no parseable query still yields an empty dictionary, which leaves the
            // validity decision to IsValidLaunchUri.
            var oobeLaunchUriParameters = new OobeLaunchUriParameters(launchUri.ParseQueryString() ?? new Dictionary<string, string>());
            if (oobeLaunchUriParameters.IsValidLaunchUri())
            {
                // GreenBoxApi service requires vidmUrl for further communication.
                WorkspaceEndpoints.GreenBoxUrl = oobeLaunchUriParameters.VidmUrl ?? string.Empty;

                // Set the MdmUdid to AppSettings so it can be use for further calls.
                AppSettings.MdmUdid = oobeLaunchUriParameters.MdmUdid ?? string.Empty;
                logger.LogInformation("OOBE flow changed vIDMUrl to {greenBoxUrl} and MdmUdid to {mdmUdid}.", WorkspaceEndpoints.GreenBoxUrl, AppSettings.MdmUdid);

                // Not awaited: the result arrives later through the messenger, and true here means
                // only that the flow was started.
                StartOobeAuthentication(oobeLaunchUriParameters.OneTimeToken);
                return true;
            }

            // Only whether the one-time token is blank is logged, as a boolean, not the token
            // itself.
            logger.LogCritical("Invalid Launch URI parameters: vIDMUrl {vidmUrl}, MdmUdid {mdmUdid}, OTA {ota}",
                oobeLaunchUriParameters.VidmUrl ?? string.Empty,
                oobeLaunchUriParameters.MdmUdid ?? string.Empty,
                string.IsNullOrWhiteSpace(oobeLaunchUriParameters.OneTimeToken));
        }

        return false;
    }

    /// <summary>
    /// disposedValue makes repeat calls no-ops; the subscription is disposed only on the disposing
    /// path, which is the one Dispose() takes.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                authenticationServiceSubscription?.Dispose();
            }

            disposedValue = true;
        }
    }

    private void StartOobeAuthentication(string oneTimeToken)
    {
        var authenticationService = AuthenticationServiceFactory.GetAuthenticationService();

        // Errors from the token exchange reach the error handler and are logged; no completion
        // event is sent in that case.
        authenticationServiceSubscription = authenticationService.GetAccessTokenWithOneTimeToken(oneTimeToken).ToObservable()
            .Subscribe(errorCodes => Messenger.Send(new OobeAuthenticationCompletedEvent(errorCodes)),
            ex => logger?.LogError(ex, nameof(StartOobeAuthentication)));
    }
}
