using System;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.Console.Settings
{
    /// <summary>
    /// Builds server addresses from host values held in the settings cache; most getters fail when
    /// the needed host value is empty.
    /// </summary>
    public class AwEndpoints : IAwEndpoints
    {
        public AwEndpoints(EvviNo.Hub.Sdk.Settings.ISettingsCache cache, bool productionAutodiscovery)
        {
            Validator.ValidateObject(cache, "cache");
            this.Cache = cache;
            this.ProductionAutodiscovery = productionAutodiscovery;
        }

        /// <summary>
        /// Gets the Authentication endpoint
        /// </summary>
        public string AuthenticationEndpoint
        {
            get
            {
                Validator.ValidateString(this.MdmHostUrl, nameof(this.MdmHostUrl));
                return this.MdmHostUrl + "/DeviceServices/AuthenticationEndpoint.aws";
            }
        }

        /// <summary>
        /// Gets the Beacon endpoint
        /// </summary>
        public string BeaconUrl
        {
            get
            {
                Validator.ValidateString(this.MdmHostUrl, nameof(this.MdmHostUrl));
                return this.MdmHostUrl + "/DeviceServices/LanvaRenBeacon.svc/CheckIn";
            }
        }

        public string DeviceOTAUrl
        {
            get
            {
                // This checks the host value but reports the failure under the DeviceServicesUrl
                // name.
                Validator.ValidateString(this.MdmHostUrl, nameof(this.DeviceServicesUrl));
                // Only the host part is lower-cased; the fixed path keeps its case.
                return this.MdmHostUrl.ToLowerInvariant() + "/DeviceServices/AuthorizationTokens/DeviceOta";
            }
        }

        /// <summary>
        /// Gets or sets the route to the DeviceServices endpoint
        /// </summary>
        public string DeviceServicesUrl
        {
            get
            {
                return this.Cache.Get<string>(this.DeviceServicesUrlKey);
            }

            set
            {
                this.Cache.Set<string>(this.DeviceServicesUrlKey, value);
            }
        }

        /// <summary>
        /// Gets the group identifier validation Url.
        /// </summary>
        public string GroupIdValidationUrl
        {
            get
            {
                // Validation of the host value happens inside GetValidateGroupIdentifierEndpoint.
                return this.GetValidateGroupIdentifierEndpoint(this.MdmHostUrl);
            }
        }

        /// <summary>
        /// Gets or sets the route to the MdmHostUrl endpoint
        /// </summary>
        public string MdmHostUrl
        {
            get
            {
                return this.Cache.Get<string>(this.MdmHostUrlKey);
            }

            set
            {
                // Null is stored as an empty string, which the URL getters then reject.
                this.Cache.Set<string>(this.MdmHostUrlKey, value ?? string.Empty);
            }
        }

        /// <summary>
        /// Gets the merge Device Id Url.
        /// </summary>
        public string MergeDeviceIdUrl
        {
            get
            {
                Validator.ValidateString(this.DeviceServicesUrl, nameof(this.DeviceServicesUrl));
                return this.DeviceServicesUrl + "/MergeWorkspaceDeviceRecords.aws";
            }
        }

        /// <summary>
        /// Gets the EvviNo Ota Handler Url.
        /// </summary>
        public string EvviNoOtaHandlerUrl
        {
            get
            {
                Validator.ValidateString(this.DeviceServicesUrl, nameof(this.DeviceServicesUrl));
                // The whole base URL is lower-cased before the handler path is added.
                return this.DeviceServicesUrl.ToLowerInvariant() + "/EvviNoOtaHandler.aws";
            }
        }

        private string DeviceServicesUrlKey
        {
            get
            {
                return "DeviceServicesUrl";
            }
        }

        private ISettingsCache Cache { get; }

        private string MdmHostUrlKey
        {
            get
            {
                return "HostUrl";
            }
        }

        private bool ProductionAutodiscovery { get; }

        /// <summary>
        /// Gets the email Discovery Url
        /// </summary>
        /// <param name="domain">
        /// The email domain
        /// </param>
        /// <returns>
        /// The url string to perform Email Discovery
        /// </returns>
        public string AWEmailDiscoveryEndpoint(string domain)
        {
            // The flag given at construction picks the production or staging discovery host; the
            // domain is inserted unescaped.
            if (this.ProductionAutodiscovery)
            {
                return $"https://discovery.example/autodiscovery/DeviceRegistry.aws/v2/gbdomainlookup/domain/{domain}";
            }
            else
            {
                return $"https://autodiscovery-staging.example/autodiscovery/DeviceRegistry.aws/v2/gbdomainlookup/domain/{domain}";
            }
        }

        /// <summary>
        /// Clears the endpoint cache
        /// </summary>
        public void ClearEndpoints()
        {
            // Both cached addresses are set to empty rather than removed, so later getters fail
            // validation until they are set again.
            this.DeviceServicesUrl = string.Empty;
            this.MdmHostUrl = string.Empty;
        }

        /// <summary>
        /// Retrieves the groupIdLookup Url for email
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        public string EmailGroupIdLookup(string domain)
        {
            if (this.ProductionAutodiscovery)
            {
                return $"https://discovery.example/autodiscovery/awcredentials.aws/v2/domainlookup/domain/{domain}";
            }
            else
            {
                return $"https://autodiscovery-staging.example/autodiscovery/awcredentials.aws/v2/domainlookup/domain/{domain}";
            }
        }

        /// <summary>
        /// Retrieves the LanvaRen beacon Url
        /// </summary>
        /// <param name="deviceServiceUrl"></param>
        /// <returns></returns>
        public string GetLanvarenBeaconUrl(string deviceServiceUrl)
        {
            Validator.ValidateString(deviceServiceUrl, nameof(deviceServiceUrl));
            return deviceServiceUrl + "/DeviceServices/LanvaRenBeacon.svc";
        }

        /// <summary>
        /// Retrieves the group identifier validation Url
        /// </summary>
        /// <param name="deviceServiceUri"></param>
        /// <returns></returns>
        public string GetValidateGroupIdentifierEndpoint(string deviceServiceUri)
        {
            Validator.ValidateString(deviceServiceUri, nameof(deviceServiceUri));
            return deviceServiceUri + "/DeviceServices/Enrollment/LanvaRenEnroll.aws/ValidateGroupIdentifier";
        }

        /// <summary>
        /// Gets the logging endpoint
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="platformId"></param>
        /// <param name="bundleId"></param>
        /// <param name="appVersion"></param>
        /// <param name="logType"></param>
        /// <param name="logLevel"></param>
        /// <returns>The url</returns>
        public string LoggingEndpoint(string deviceId, string platformId, string bundleId, string appVersion, string logType, string logLevel)
        {
            Validator.ValidateString(MdmHostUrl, nameof(this.MdmHostUrl));
            Validator.ValidateString(deviceId, nameof(deviceId));
            Validator.ValidateString(platformId, nameof(platformId));
            Validator.ValidateString(bundleId, nameof(bundleId));
            Validator.ValidateString(appVersion, nameof(appVersion));
            Validator.ValidateString(logType, nameof(logType));
            Validator.ValidateString(logLevel, nameof(logLevel));
            // Query values are inserted without URL encoding, so any value with '&' or '=' changes
            // the query.
            return $"{MdmHostUrl}/Logging.aspx?UDID={deviceId}&PlatformID={platformId}&AppBundleID={bundleId}&AppVersion={appVersion}&LogType={logType}&LogLevel={logLevel}";
        }
    }
}
