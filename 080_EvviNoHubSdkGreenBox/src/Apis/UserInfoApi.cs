/*
 * Fetches the document at GreenBoxEndpoints.UserUrl with the "GreenBoxAuth" client, asking for
 * application/hal+json, and returns the response without reading it. Failures are logged as
 * critical and rethrown rather than turned into null.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.GreenBox.Apis;

/// <summary>
///     UserInfoApi
/// </summary>
public class UserInfoApi : IUserInfoApi
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="UserInfoApi" /> class.
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="endpoints"></param>
    /// <param name="httpClientFactory"></param>
    public UserInfoApi(ILogger<UserInfoApi> logger, IGreenBoxEndpoints endpoints, IHttpClientFactory httpClientFactory)
    {
        // Checks run in parameter order, and each property is set right after its check, so if one
        // check throws, the properties after it stay unset and the instance is never returned.
        Validator.ValidateObject(logger, nameof(logger));
        Logger = logger;

        Validator.ValidateObject(endpoints, nameof(endpoints));
        GreenBoxEndpoints = endpoints;

        Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
        HttpClientFactory = httpClientFactory;
    }

    /// <summary>
    ///     HttpClientFactory
    /// </summary>
    public IHttpClientFactory HttpClientFactory { get; }

    /// <summary>
    ///     Green Box Config
    /// </summary>
    private IGreenBoxEndpoints GreenBoxEndpoints { get; }

    private ILogger<UserInfoApi> Logger { get; }

    /// <summary>
    ///     CallUserInfoApiAsync
    /// </summary>
    /// <returns></returns>
    public async Task<HttpResponseMessage> CallUserInfoApiAsync()
    {
        try
        {
            var httpClient = HttpClientFactory.CreateClient("GreenBoxAuth");
            httpClient.DefaultRequestHeaders.Add("Accept", "application/hal+json");

            var unauthUserUrl = GreenBoxEndpoints.UserUrl;
            // A null or malformed UserUrl makes new Uri throw, which the catch below logs before
            // rethrowing.
            var httpResponse = await httpClient.GetAsync(new Uri(unauthUserUrl));

            return httpResponse;
        }
        catch (Exception e)
        {
            Logger.LogCritical(e, "Exception");
            throw;
        }
    }
}
