/*
 * Performs a two-step password-grant exchange with the server at the step data's VidmServerUrl: it
 * posts the client id, username and password as a form to the token endpoint, then uses the
 * returned access token as a Bearer header to fetch the user's externalId.
 * GetVidmAuthAccessTokenAsync stores the step data and parsed token response in fields and
 * GetVidmAuthExternalIdAsync reads both, so it must follow the first call on the same instance.
 * Each response's status is checked before it is read as JSON, and failed statuses or empty values
 * raise VidmSilentAuthException.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Error.CustomException;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.VidmAuthServerResponse
{
    public class FetchVidmAuthResponse : IFetchVidmAuthResponse
    {
        private const string ClientIdMissingError = "Client Id is missing from server response";
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<FetchVidmAuthResponse> logger;
        /// <summary>
        /// Set by the token call and read by the externalId request to build the Bearer header.
        /// </summary>
        private VidmAccessTokenResponse vidmAccessTokenResponse;
        private VidmExternalIdResponse vidmExtIdResponse;
        private ServerStepData serverStepData;

        /// <summary>
        /// Supplies a logger from Log.CreateLogger; only restClient is passed to Enforce.NotNull.
        /// </summary>
        public FetchVidmAuthResponse(IUemSecureRestClient restClient) : this(restClient, Log.CreateLogger<FetchVidmAuthResponse>())
        {
        }

        public FetchVidmAuthResponse(IUemSecureRestClient restClient, ILogger<FetchVidmAuthResponse> logger)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        public async Task<string> GetVidmAuthAccessTokenAsync(ServerStepData serverStepData, string username, string password)
        {
            this.serverStepData = serverStepData;
            var clientId = GetClientId();

            var accessTokenResp = await GetResponseForVidmAccessTokenAsync(clientId, username, password).ConfigureAwait(false);
            // The status check runs before deserialization, so an error body is never read as a
            // token response.
            await VerifyServerResponseAsync(accessTokenResp, "AccessToken");

            await DeserializeAccessTokenResponseAsync(accessTokenResp).ConfigureAwait(false);

            if (string.IsNullOrEmpty(vidmAccessTokenResponse.AccessToken))
            {
                throw new VidmSilentAuthException("Access Token retrieved from server response is empty");
            }

            return vidmAccessTokenResponse?.AccessToken;
        }

        public async Task<string> GetVidmAuthExternalIdAsync()
        {
            var extIdResponse = await GetResponseForVidmExternalIdAsync().ConfigureAwait(false);
            await VerifyServerResponseAsync(extIdResponse, "ExternalId");

            await DeserializeExternalIdResponse(extIdResponse).ConfigureAwait(false);

            if (string.IsNullOrEmpty(vidmExtIdResponse.ExternalId))
            {
                throw new VidmSilentAuthException("External Id retrieved from server response is empty");
            }

            return vidmExtIdResponse?.ExternalId;
        }

        private string GetClientId()
        {
            // The client id and the server URL both come from ServerResponse.NextStep of the
            // stored step data.
            var clientId = serverStepData.ServerResponse.NextStep.ClientID;
            if (string.IsNullOrEmpty(clientId))
            {
                logger.LogError(ClientIdMissingError);
                throw new VidmSilentAuthException(ClientIdMissingError);
            }

            return clientId;
        }

        private async Task<HttpResponseMessage> GetResponseForVidmAccessTokenAsync(string clientId, string userName, string passWord)
        {
            var accessTokenHeader = new Dictionary<string, string> { { "Accept", "application/json" } }; ;
            var requestContent = new Dictionary<string, string> { { "client_id", clientId }, { "username", userName }, { "password", passWord } };
            // The path is appended to VidmServerUrl by plain concatenation, so a URL ending in a
            // slash yields a double slash; grant_type goes in the query while the credentials go
            // in the form body.
            return await restClient.PostAsFormUrlAsync(this.serverStepData.ServerResponse.NextStep.VidmServerUrl + "/SAAS/auth/oauthtoken?grant_type=password",
                                        requestContent, headers: accessTokenHeader).ConfigureAwait(false);
        }

        private async Task<HttpResponseMessage> GetResponseForVidmExternalIdAsync()
        {
            // If no token response is stored, the header is just "Bearer " with nothing after it.
            var authorizationHeader = "Bearer " + vidmAccessTokenResponse?.AccessToken;
            return await restClient.GetAsync(this.serverStepData.ServerResponse.NextStep.VidmServerUrl + "/SAAS/jersey/manager/api/scim/Me?attributes=externalId",
                                            headers: new Dictionary<string, string> { { "Authorization", authorizationHeader } }).ConfigureAwait(false);
        }

        private async Task DeserializeAccessTokenResponseAsync(HttpResponseMessage accessTokenResponse)
        {
            var serverResponseObj = await accessTokenResponse.ReadAsJsonAsync<VidmAccessTokenResponse>().ConfigureAwait(false);
            vidmAccessTokenResponse = serverResponseObj;
        }

        private async Task DeserializeExternalIdResponse(HttpResponseMessage exIdResponse)
        {
            vidmExtIdResponse = await exIdResponse.ReadAsJsonAsync<VidmExternalIdResponse>();
        }

        private async Task<string> GetServerResponseContentAsync(HttpResponseMessage httpResponseMessage)
        {
            return await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private async Task VerifyServerResponseAsync(HttpResponseMessage httpResponseMessage, string responseParameter)
        {
            // The body is read before the status check so it can go into the exception text; it is
            // read on success too.
            string serverResponseContent = await GetServerResponseContentAsync(httpResponseMessage);
            logger.LogInformation("Server Response for {responseParameter} is : {statusCode}", responseParameter, httpResponseMessage.StatusCode);

            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                // The message holds a newline, the response headers, another newline and the body.
                string serverResponse = string.Format("\n{0}\n{1}", httpResponseMessage.Headers, serverResponseContent);
                throw new VidmSilentAuthException("Server response for " + responseParameter + " is : " + serverResponse);
            }
        }
    }
}
