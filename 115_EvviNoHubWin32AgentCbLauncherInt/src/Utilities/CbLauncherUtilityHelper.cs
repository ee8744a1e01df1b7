/*
 * Checks that both sensor URLs are reachable by sending HTTP HEAD requests through the shared REST
 * client. The MSI URL is checked first, and the config URL only if the first answered 200 OK. Any
 * other status, a null response or an exception gives false, so true means both answered exactly
 * 200.
 */
namespace EvviNo.Hub.Win32Agent.CbLauncherIntegration.Utilities
{
    using Microsoft.Extensions.Logging;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using EvviNo.Hub.Logging;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class CbLauncherUtilityHelper : ICbLauncherUtilityHelper
    {
        private readonly IRestClient restClient;
        private readonly ILogger<CbLauncherUtilityHelper> logger;


        /// <summary>
        /// Builds its logger from the shared Log factory when none is injected.
        /// </summary>
        public CbLauncherUtilityHelper(IRestClient restClient)
            : this(restClient, Log.CreateLogger<CbLauncherUtilityHelper>())
        {
        }
        public CbLauncherUtilityHelper(
            IRestClient restClient,
            ILogger<CbLauncherUtilityHelper> logger)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<bool> IsCbSensorURLsValidAsync(string cbsensorMsiURL, string cbsensorConfigURL)
        {
            if (string.IsNullOrEmpty(cbsensorMsiURL) || string.IsNullOrEmpty(cbsensorConfigURL))
            {
                this.logger.LogInformation("Both CbSensorMsiURL and CbSensorConfigURL are required to update");
                return false;
            }

            try
            {
                // HEAD fetches only headers, so checking reachability does not download the
                // package.
                HttpResponseMessage? response = await restClient.HeadAsync(cbsensorMsiURL, AuthenticationLevel.Default).ConfigureAwait(false);
                this.logger.LogInformation("CbSensor Msi URL Validation Result : {result}", response?.StatusCode.ToString());
                if (response?.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    response = await restClient.HeadAsync(cbsensorConfigURL, AuthenticationLevel.Default).ConfigureAwait(false);
                    this.logger.LogInformation("CbSensor Config URL Validation Result : {result}", response?.StatusCode.ToString());
                    // Any status besides 200, e.g. 204 or 404, counts as invalid.
                    return response?.StatusCode == System.Net.HttpStatusCode.OK;
                }
                return false;
            }
            catch (System.Exception exception)
            {
                // Network errors are reported as an invalid URL rather than thrown, so callers
                // handle them like a failed check.
                this.logger.LogError(exception, "Error in Validating CbSensor URLs.");
                return false;
            }
        }
    }
}
