/*
 * Exposes one flat set of endpoint URLs by forwarding to the GreenBox and AW endpoint objects and
 * to the app settings supplied at construction. Most properties read straight through. The
 * GreenBoxUrl and MdmHostUrl setters normalize the value before storing it, and DeviceServicesUrl
 * is written through unchanged. The Hub UI deep links all share one base URL that carries the
 * device ID, device family type and identity provider as query parameters. Each link then adds its
 * own hash route.
 */
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Settings;

public class WsEndpoints : IWsEndpoints
{
    public WsEndpoints(IGreenBoxEndpoints gbEndpoints, IAwEndpoints awEndpoints, IAppSettings appSettings)
    {
        // All three dependencies are validated before any is stored, so no instance is created
        // with a missing endpoint source.
        Validator.ValidateObject(gbEndpoints, nameof(gbEndpoints));
        Validator.ValidateObject(awEndpoints, nameof(awEndpoints));
        Validator.ValidateObject(appSettings, nameof(appSettings));

        GreenBoxEndpoints = gbEndpoints;
        AwEndpoints = awEndpoints;
        AppSettings = appSettings;
    }

    #region Public Properties

    public string ActivateUrl => GreenBoxEndpoints.ActivateOauthTokenUrl;
    public string ApiUrl => GreenBoxEndpoints.ApiUrl;
    public string BeaconUrl => AwEndpoints.BeaconUrl;
    public string ContainedMangedDeviceRegistrationUrl => GreenBoxEndpoints.ContainedMangedDeviceRegistrationUrl;
    /// <summary>
    /// Returns the same value as ContainedMangedDeviceRegistrationUrl; it is kept only under the
    /// older name.
    /// </summary>
    [System.Obsolete($"refrain from using this property and use {nameof(ContainedMangedDeviceRegistrationUrl)}")]
    public string ContainerRegisterUrl => GreenBoxEndpoints.ContainedMangedDeviceRegistrationUrl;
    public string DeviceServicesUrl
    {
        get => AwEndpoints.DeviceServicesUrl;
        set => AwEndpoints.DeviceServicesUrl = value;
    }

    public string GetGroupIdValidationUrl => AwEndpoints.GroupIdValidationUrl;
    public string GetUserUrl => GreenBoxEndpoints.UserUrl;
    public string GreenBoxAuthUrl => GreenBoxEndpoints.AuthUrl;
    public string GreenBoxUrl
    {
        get => GreenBoxEndpoints.GreenBoxUrl;
        // The value is passed through TrimSlash before it reaches the GreenBox endpoints, so reads
        // return the normalized form and not the exact input.
        set => GreenBoxEndpoints.GreenBoxUrl = value.TrimSlash();
    }

    #endregion

    #region Green Box Endpoints

    public string LaunchUrl => GreenBoxEndpoints.LauncherUrl;

    public string LogoutEndpointUrl => GreenBoxEndpoints.LogoutUrl;

    public string MdmHostUrl
    {
        get => AwEndpoints.MdmHostUrl;
        // Values are normalized by FormatMdmUrl, which can lowercase the value and strip a
        // DeviceServices suffix, so the stored host may differ from the one assigned.
        set => AwEndpoints.MdmHostUrl = FormatMdmUrl(value);
    }

    public string MergeDeviceIdUrl => AwEndpoints.MergeDeviceIdUrl;

    public string RefreshCacheUrl => GreenBoxEndpoints.RefreshCacheUrl;

    public string RegisterUserUrl => GreenBoxEndpoints.RegisterUserUrl;

    #endregion

    public string UIUrl => GreenBoxEndpoints.UiUrl;
    
    #region Private Properties

    private IAppSettings AppSettings { get; }
    private IAwEndpoints AwEndpoints { get; }
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    #endregion

    #region Public methods and Operators

    /// <summary>
    /// Only the AW endpoints are cleared here, and the GreenBox endpoints are left untouched.
    /// </summary>
    public void ClearEndpoints() => AwEndpoints.ClearEndpoints();

    public string GenerateDeviceRegistrationUrl(string deviceId) => GreenBoxEndpoints.GenerateDeviceRegistrationDetailsUrl(deviceId);

    public string GenerateVidmAuthUrl(UserDevice userDevice, VidmOAuthSettings oAuthSettings, string email = "") => 
        GreenBoxEndpoints.GenerateVidmAuthUrl(userDevice, oAuthSettings, email);

    /// <summary>
    /// The hash route comes after the query string, so the device, type and identity provider
    /// parameters stay in the query part and the route sits in the fragment.
    /// </summary>
    public string GetAppDetailUrl(string deviceId, string deviceFamilyType, string appId) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/apps/details/{appId}";

    public string GetNotificationsUrl(string deviceId, string deviceFamilyType) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/notifications";

    public string GetForYouUrl(string deviceId, string deviceFamilyType) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/for-you";

    public string GetPeopleUrl(string deviceId, string deviceFamilyType) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/people";

    public string GetFavoritesUrl(string deviceId, string deviceFamilyType) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/app-favorite";

    public string GetSupportUrl(string deviceId, string deviceFamilyType) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/support";

    public string GetUiUrl(string deviceId, string deviceFamilyType) => $"{GetBaseUiUrl(deviceId, deviceFamilyType)}#/apps";

    /// <summary>
    /// Idp is read from the app settings at call time, so a change to it shows up in every link
    /// built afterwards.
    /// </summary>
    private string GetBaseUiUrl(string deviceId, string deviceFamilyType) =>
        $"{GreenBoxEndpoints.HubUiUrl}?deviceUdid={deviceId}&deviceType={deviceFamilyType}&idp={AppSettings.Idp}";

    private string FormatMdmUrl(string mdmUrl)
    {
        // The trim runs first so that a value with a trailing slash after DeviceServices is still
        // caught by the EndsWith test.
        mdmUrl = mdmUrl.TrimSlash();

        // A value not ending in /DeviceServices, in any case, is returned with its original
        // casing. When it does end that way, the whole URL is lowercased, every /deviceservices
        // occurrence is removed, and the result is trimmed again.
        return !mdmUrl.EndsWith("/DeviceServices", StringComparison.InvariantCultureIgnoreCase)
            ? mdmUrl
            : mdmUrl.ToLowerInvariant().Replace("/deviceservices", "").TrimSlash();
    }
    #endregion
}
