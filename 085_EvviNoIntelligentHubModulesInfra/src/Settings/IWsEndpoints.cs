using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Settings
{
    /// <summary>
    /// Contract for the web service addresses the client calls. Only DeviceServicesUrl, MdmHostUrl
    /// and GreenBoxUrl have setters here; every other address is read-only through this interface,
    /// so callers holding an IWsEndpoints cannot assign it directly and must go through whatever
    /// the implementation bases it on. ClearEndpoints is part of the same contract, so code that
    /// reads an address after clearing should be ready for whatever value the implementation leaves
    /// in place. The catalog builders (notifications, for-you, people, favorites, ui, support) all
    /// take the same deviceId and deviceFamilyType pair, in that order, and GetAppDetailUrl adds
    /// appId as a third argument; swapping the two string arguments still compiles, so their order
    /// is worth checking at each call site. GenerateVidmAuthUrl makes email optional with an empty
    /// string default, so callers without an address can omit it. Adding a member here is a
    /// breaking change for every class that implements this interface.
    /// </summary>
    public interface IWsEndpoints
    {
        /// <summary>
        /// Gets or sets device services url
        /// </summary>
        string DeviceServicesUrl { get; set; }

        /// <summary>
        /// Gets or sets mdm host base url
        /// </summary>
        string MdmHostUrl { get; set; }

        /// <summary>
        /// Gets or sets Greenbox Url
        /// </summary>
        string GreenBoxUrl { get; set; }
        /// <summary>
        /// Gets group id validation endpoint
        /// </summary>
        string GetGroupIdValidationUrl { get; }

        /// <summary>
        /// Gets generic api url
        /// </summary>
        string ApiUrl { get; }

        /// <summary>
        /// Gets launch app in vidm url
        /// </summary>
        string LaunchUrl { get; }

        /// <summary>
        /// Gets user url
        /// </summary>
        string GetUserUrl { get; }

        /// <summary>
        /// Gets registration service url
        /// </summary>
        string RegisterUserUrl { get; }

        /// <summary>
        /// Gets Refresh Cache Url
        /// </summary>
        string RefreshCacheUrl { get; }

        /// <summary>
        /// Gets Merge DeviceId Url
        /// </summary>
        string MergeDeviceIdUrl { get; }

        /// <summary>
        /// Clear all the endpoints
        /// </summary>
        void ClearEndpoints();

        /// <summary>
        /// Gets activation service api url
        /// </summary>
        string ActivateUrl { get;  }

        /// <summary>
        /// Gets Ui endpoint url
        /// </summary>
        string UIUrl { get; }

        /// <summary>
        /// Gets Provision API Url
        /// </summary>
        string ContainerRegisterUrl { get; }

        /// <summary>
        /// Gets GreenBox auth Url
        /// </summary>
        string GreenBoxAuthUrl { get; }

        /// <summary>
        /// Gets Contained mode device api url
        /// </summary>
        string ContainedMangedDeviceRegistrationUrl { get; }

        /// <summary>
        /// Gets beacon api urls
        /// </summary>
        string BeaconUrl { get; }

        /// <summary>
        /// Gets logout api url
        /// </summary>
        string LogoutEndpointUrl { get; }

        /// <summary>
        /// Generates vidm auth url
        /// </summary>
        /// <param name="userDevice">userDevice instance </param>
        /// <param name="oAuthSettings">oAuth setting instance </param>
        /// <param name="email">device email</param>
        /// <returns>Auth Url</returns>
        string GenerateVidmAuthUrl(UserDevice userDevice, VidmOAuthSettings oAuthSettings, string email = "");


        /// <summary>
        /// Generates device registration url
        /// </summary>
        /// <returns>Registration Url</returns>
        string GenerateDeviceRegistrationUrl(string deviceId);

        /// <summary>
        /// generates catalog service url
        /// </summary>
        /// <param name="deviceId">for unique id used in url</param>
        /// <param name="deviceFamilyType">for device identification</param>
        /// <returns>returns app detail url</returns>
        string GetAppDetailUrl(string deviceId, string deviceFamilyType, string appId);


        /// <summary>
        /// construct notifications url for catalog service
        /// </summary>
        /// <param name="deviceId">unique device identification</param>
        /// <param name="deviceFamilyType">device type identification</param>
        /// <returns>notification url</returns>
        string GetNotificationsUrl(string deviceId, string deviceFamilyType);

        /// <summary>
        /// construct for you url for catalog service
        /// </summary>
        /// <param name="deviceId">unique device identification</param>
        /// <param name="deviceFamilyType">device type identification</param>
        /// <returns>for-you url</returns>
        string GetForYouUrl(string deviceId, string deviceFamilyType);

        /// <summary>
        /// construct people url for catalog service
        /// </summary>
        /// <param name="deviceId">unique device identification</param>
        /// <param name="deviceFamilyType">device type identification</param>
        /// <returns>people url</returns>
        string GetPeopleUrl(string deviceId, string deviceFamilyType);

        /// <summary>
        /// construct favorites url for catalog service
        /// </summary>
        /// <param name="deviceId">unique device identification</param>
        /// <param name="deviceFamilyType">device type identification</param>
        /// <returns>favorites url</returns>
        string GetFavoritesUrl(string deviceId, string deviceFamilyType);

        /// <summary>
        /// construct ui url for catalog service
        /// </summary>
        /// <param name="deviceId">unique device identification</param>
        /// <param name="deviceFamilyType">device type identification</param>
        /// <returns>ui url</returns>
        string GetUiUrl(string deviceId, string deviceFamilyType);

        /// <summary>
        /// construct support url for catalog service
        /// </summary>
        /// <param name="deviceId">unique device identification</param>
        /// <param name="deviceFamilyType">device type identification</param>
        /// <returns>support url</returns>
        string GetSupportUrl(string deviceId, string deviceFamilyType);
    }
}
