/*
 * Fetches the details of one app: GetAppDetailsAsync turns the id into a URL through the endpoint
 * provider, and GetAsync sends a GET with the "GreenBoxAuth" client. On a success status, GetAsync
 * deserializes the body into AppDetails. A failed status or any exception, including cancellation,
 * is logged and yields null. The constructor passes each dependency through
 * Validator.ValidateObject before storing it.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// Represent App Details API.
/// </summary>
public class AppDetailsApi : IAppDetailsApi
{
    /// <summary>
    /// Json ContentType.
    /// </summary>
    public const string JsonContentType = "application/hal+json";

    /// <summary>
    /// Initializes a new instance of the <see cref="AppDetailsApi"/> class.
    /// </summary>
    /// <param name="logger">Logger services.</param>
    /// <param name="httpClientFactory"><see cref="HttpClient"/> instance.</param>
    /// <param name="greenBoxEndpoints">To fetch the endpoints which are build by GreenBox.</param>
    public AppDetailsApi(
        ILogger<AppDetailsApi> logger,
        IHttpClientFactory httpClientFactory,
        IGreenBoxEndpoints greenBoxEndpoints)
    {
        Validator.ValidateObject(logger, nameof(logger));
        this.Logger = logger;

        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        this.HttpClientFactory = httpClientFactory;

        Validator.ValidateObject(greenBoxEndpoints, nameof(greenBoxEndpoints));
        this.GreenBoxEndpoints = greenBoxEndpoints;
    }

    /// <summary>
    /// Gets the Logger service object.
    /// </summary>
    public ILogger<AppDetailsApi> Logger { get; }

    /// <summary>
    /// Gets the <see cref="HttpClient"/> data member.
    /// </summary>
    internal IHttpClientFactory HttpClientFactory { get; }

    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    /// <inheritdoc/>
    public async Task<AppDetails> GetAppDetailsAsync(string appId, CancellationToken token)
    {
        // The id goes unchanged to the endpoint provider, which builds the full URL.
        string url = this.GreenBoxEndpoints.GenerateAppDetailsUrl(appId);
        return await this.GetAsync(url, token).ConfigureAwait(false);
    }

    private async Task<AppDetails> GetAsync(string searchEntitlementUrl, CancellationToken token)
    {
        AppDetails searchRequestResponse = null;
        try
        {
            HttpClient client = this.HttpClientFactory.CreateClient("GreenBoxAuth");
            client.DefaultRequestHeaders.Add("Accept", JsonContentType);

            using HttpResponseMessage response = await client.GetAsync(new Uri(searchEntitlementUrl), token).ConfigureAwait(false);

            // The body is read before the status check so a failed response's text can be logged.
            string result = await response.Content.ReadAsStringAsync(token).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                this.Logger.LogInformation("~!~ GetAppDetailsAsync just got the following : {Result}", result);
                searchRequestResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<AppDetails>(result);
            }
            else
            {
                this.Logger.LogError("GetAppDetailsAsync - status code : {Code} Response: {Result}", response.StatusCode, result);
            }

            // Only a success status creates an object, so any non-null result has HasError false;
            // a failure returns null instead.
            if (searchRequestResponse != null)
            {
                searchRequestResponse.HasError = !response.IsSuccessStatusCode;
            }
        }
        catch (Exception exception)
        {
            // A cancelled token or network error lands here and leaves the null result.
            this.Logger.LogError(exception, nameof(this.GetAsync));
        }

        return searchRequestResponse;
    }
}
