namespace EvviNo.Hub.Common
{
    /// <summary>
    /// The endpoint constant.
    /// </summary>
    public class EndpointConstant
    {
        /// <summary>
        /// The processor.
        /// </summary>
        public const string Processor = @"/deviceservices/awmdmsdk/v3/processor";

        /// <summary>
        /// {0} is the base host and is placed before the path. Templates without {0}, such as
        /// Processor, begin with "/" and are relative to the host.
        /// </summary>
        public const string DiskEncryption = @"{0}/deviceservices/DiskEncryption/v2/platform/{1}/uid/{2}/DiskEncryptionSample";

        public const string BitLocker = @"{0}/deviceservices/bitlocker/{1}";

        public const string BitLockerToGo = @"{0}/deviceservices/bitlockertogo/{1}";

        /// <summary>
        /// The Unenroll endpoint.
        /// </summary>
        public const string Unenroll = "/deviceservices/awmdmsdk/v1/platform/{0}/uid/{1}/command/unenroll";

        /// <summary>
        /// The user information.
        /// </summary>
        public const string UserInformation = @"{0}/deviceservices/awmdmsdk/v2/platform/{1}/uid/{2}/user";

        /// <summary>
        /// The protection agent setting.
        /// </summary>
        public const string ProtectionAgentSetting =
            @"{0}/deviceservices/SettingsEndpoint.aspx?uid={1}&configtypeid={2}&bundleid={3}&deviceType={4}";

        /// <summary>
        /// The device check out request url
        /// </summary>
        public const string DeviceCheckout = @"/deviceservices/awmdmsdk/v3/shareddevice/checkout/authenticate";

        /// <summary>
        /// Interrogator endpoint
        /// </summary>
        public const string InterrogatorEndpoint = @"/DeviceServices/Interrogator/InterrogatorHandler.ashx";

        /// <summary>
        /// Interrogator endpoint v2
        /// </summary>
        public const string InterrogatorEndpointV2 = @"/deviceservices/devices/{0}/samples/devicesensor";

        /// <summary>
        /// Script Sample endpoint
        /// </summary>
        public const string ScriptSampleEndpoint = @"/deviceservices/devices/{0}/samples/scripts";

        /// <summary>
        /// Secure beacon endpoint
        /// </summary>
        public const string SecureBeaconEndpoint = @"/deviceservices/SecureBeacon";

        /// <summary>
        /// Windows agent update endpoint - Windows time syng hook
        /// </summary>
        public const string WindowsAgentUpdatePath = @"/DeviceServices/windowsagentupdate?deviceType={0}&uid={1}";

        /// <summary>
        /// System Apps Update endpoint - System Update hook
        /// </summary>
        public const string SystemAppsUpdatePath = @"/devicesgateway/devices/{0}/system-apps-upgrade";

        /// <summary>
        /// Baseline service path
        /// </summary>
        public const string BaselineServicePath = @"/DeviceServices/Baselines?RequestType={0}";

        /// <summary>
        /// Baseline query path
        /// </summary>
        public const string BaselineQueryPath = @"/devicesgateway/devices/{0}/baselines/query";

        /// <summary>
        /// Enrollment status path for SSO login
        /// </summary>
        public const string EnrollmentStatusPath = @"/deviceservices/awmdmsdk/v6/platform/{0}/uid/{1}/status/enrollmentstatus";

        /// <summary>
        /// The EnrollmentGroupIdPath
        /// </summary>
        public const string EnrollmentGroupIdPath = @"/deviceservices/awmdmsdk/v6/platform/{0}/uid/{1}/status/groupcode";

        /// <summary>
        /// The Extend logging endpoint v2
        /// </summary>
        public const string ExtendLoggingEndpoint = @"/deviceservices/Logging.aspx?UDID={0}&PlatformID={1}&AppBundleID={2}&LogType={3}&LogLevel={4}"; // endpoints/logging.aspx?udid=&platformId=&appBundleId=&logtype=&loglevel=

        /// <summary>
        /// The api end point for the device sensor request.
        /// </summary>
        public const string DeviceSensorBaseAPI = "/deviceServices/";

        /// <summary>
        /// The api end point for the device sensor request.
        /// </summary>
        public const string DeviceSensorAPI = "/deviceServices/devicesensors/metadata/{0}";

        /// <summary>
        /// The AW endpint for pc refresh success report.
        /// </summary>
        public const string PcRefreshApi = "/deviceservices/pcrefresh";

        /// <summary>
        /// The AW endpint for refreshing Token refresh endpoint.
        /// </summary>
        public const string RefreshTokenEndpoint = @"/DeviceServices/Devices/{0}/Token?TokenType=jwt&PackageId={1}";

        /// <summary>
        /// The AW endpint for Bios password reset.
        /// </summary>
        public const string ResetBiosPasswordEndpoint = @"/DeviceServices/Devices/{0}/ResetBiosPassword";

        /// <summary>
        /// End point for the Dell Support beacon apis
        /// </summary>
        public const string BeaconApiEndpoint = @"DeviceServices/LanvaRenBeacon.svc";

        /// <summary>
        /// The AW endpint for Log Transactions.
        /// </summary>
        public const string InitiateTransactionEndpoint = @"/devicesgateway/devices/{0}/log-transaction";

        /// <summary>
        /// The AW endpint for chunked upload.
        /// </summary>
        public const string UploadChunkEndpoint = @"/devicesgateway/devices/{0}/log-transaction/{1}/chunk/{2}";

        /// <summary>
        /// The AW endpint for Merge Transaction.
        /// </summary>
        public const string MergeTransactionEndpoint = @"/devicesgateway/devices/{0}/logs";

        /// <summary>
        /// The AW endpoint for JWKS configuration.
        /// </summary>
        public const string JwksConfigEndpoint = @"/devicesgateway/devices/{0}/resource-signing/configuration";
    }
}
