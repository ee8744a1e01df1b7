namespace VELVEREN.Win32.Utilities.RefreshToken
{
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Unified.Rest;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Rest;

    /// <summary>
    /// Class to connect to VMDM Web and request refresh token
    /// </summary>
    public class RefreshTokenHandler : IRefreshTokenHandler
    {
        /// <summary>
        /// instance for logger
        /// </summary>
        private readonly ILogger<RefreshTokenHandler> logger;

        /// <summary>
        /// Instance for Rest client.
        /// </summary>
        private readonly IUemSecureRestClient uemSecureRestClient;

        /// <summary>
        /// Instance for helper
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Instance for unified command handler
        /// </summary>
        private readonly IUnifiedHandler handler;

        /// <summary>
        /// Initializes an new instance of the <c>RefreshTokenHandler</c> class.
        /// </summary>
        /// <param name="helper">The helper class</param>
        /// <param name="handler">The unified handler</param>
        /// <param name="logger">the logger class</param>
        /// <param name="uemSecureRestClient">restclient instance</param>
        public RefreshTokenHandler(IHelper helper, IUnifiedHandler handler, ILogger<RefreshTokenHandler> logger, IUemSecureRestClient uemSecureRestClient)
        {
            this.helper = helper;
            this.handler = handler;
            this.logger = logger;
            this.uemSecureRestClient = uemSecureRestClient;
        }

        /// <summary>
        /// Returns the refresh token response as string from WebEnroll
        /// </summary>
        /// <param name="packageId">packageId to which the token need to be passed.</param>
        /// <returns>refreshtoken</returns>
        public async Task<string> GetRefreshTokenAsync(string packageId)
        {
            string jsonAsString = string.Empty;
            string udid = await handler.FetchDeviceUdidAsync();
            string refreshTokenUrl = "https://" + helper.GetServerName() + string.Format("/DeviceServices/Devices/{0}/Token?TokenType=jwt&PackageId={1}", udid, packageId);
            logger.LogDebug("Calling refresh token endpoint : {RefreshTokenUrl}, PackageId : {PackageId}", refreshTokenUrl, packageId);
            var hmacResponse = await uemSecureRestClient.GetAsync(refreshTokenUrl, null, null, AuthenticationLevel.Device).ConfigureAwait(false);

            if (hmacResponse == null)
            {
                logger.LogError("Could not obtain RefreshToken from HmacGet, received a null response");

                return string.Empty;
            }

            if (hmacResponse.IsSuccessStatusCode)
            {
                /* The response body will be of the form "{\"Token\":\"jwt Token\"}".
                The response does not need any decoding. Hence read the response string
                directly. No decoding is done in WebEnroll HMACGet API*/
                jsonAsString = await hmacResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            else
            {
                return HandleHmacResponse(hmacResponse);
            }

            if (string.IsNullOrEmpty(jsonAsString))
            {
                logger.LogError("Could not obtain RefreshToken from HmacGet, received a null response");
                return string.Empty;
            }

            try
            {
                logger.LogDebug("Received Response from refresh token endpoint.");
                return JToken.Parse(jsonAsString)?.Value<string>("Token") ?? string.Empty;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to parse refresh token endpoint response as JSON with expected properties.");
                return string.Empty;
            }
        }

        /// <summary>
        /// Method to handle http status code for the hmacget Request.
        /// </summary>
        /// <param name="response">response - httpresponse instance.</param>
        /// <returns>string of the http status code.</returns>
        private string HandleHmacResponse(HttpResponseMessage response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    logger.LogError("HTTP call failed with Unauthorized.");
                    return HttpStatusCode.Unauthorized.ToString();

                case HttpStatusCode.Forbidden:
                    logger.LogError("HTTP call failed with 403 Forbidden.");
                    return HttpStatusCode.Forbidden.ToString();

                case HttpStatusCode.InternalServerError:
                    logger.LogError("HTTP call failed with 500 InternalServerError.");
                    return HttpStatusCode.InternalServerError.ToString();
                default:
                    logger.LogError("Http Call failed with HttpError");
                    return "HttpError";
            }
        }
    }
}
