namespace EvviNo.Hub.Sdk.Console.Settings;

/// <summary>
/// Console endpoint addresses, most of them derived from the host settings.
/// </summary>
public interface IAwEndpoints
{
    string AuthenticationEndpoint { get; }

    string BeaconUrl { get; }

    string DeviceOTAUrl { get; }

    /// <summary>
    ///     Gets 'GreenBox/DeviceService' url. Base url has been already appended with 'GreenBox/DeviceServices'.
    /// </summary>
    string DeviceServicesUrl { get; set; }

    /// <summary>
    ///     Gets full endpoint of Group Id validation
    /// </summary>
    string GroupIdValidationUrl { get; }

    /// <summary>
    ///     Gets the base endpoint including the 'https://' prefix for LanvaRenService.
    /// </summary>
    string MdmHostUrl { get; set; }

    string MergeDeviceIdUrl { get; }

    string EvviNoOtaHandlerUrl { get; }

    string AWEmailDiscoveryEndpoint(string domain);

    /// <summary>
    /// Resets stored endpoints, for example when the console host changes.
    /// </summary>
    void ClearEndpoints();

    string EmailGroupIdLookup(string domain);

    /// <summary>
    /// Builds a logging URL from device, app and log-level details.
    /// </summary>
    string LoggingEndpoint(
            string deviceId, string platformId, string bundleId, string appVersion, string logType, string logLevel);

    string GetValidateGroupIdentifierEndpoint(string deviceServiceUri);

    string GetLanvarenBeaconUrl(string deviceServiceUrl);
}
