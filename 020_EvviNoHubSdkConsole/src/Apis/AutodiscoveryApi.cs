/*
 * Finds the domain part of an email address and uses it to query two lookup endpoints, one
 * answering with a GreenBoxDomainLookupResponse and one with a GroupIdLookupResponse. Both public
 * methods take the same path. GetDomainFromEmail extracts the domain, the endpoint settings build
 * the URL from it, and a client named "HttpClient" from the factory sends a GET. Newtonsoft.Json
 * then deserializes a successful body. Any exception is logged as critical and swallowed, so a bad
 * address, a non-success status and a failed call all reach the caller as null.
 */
namespace EvviNo.Hub.Sdk.Console.Apis
{
    using System;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Sdk.Console.DataContracts.Autodiscovery;
    using EvviNo.Hub.Sdk.Console.Settings;
    using EvviNo.Hub.Sdk.Validation;

    public class AutodiscoveryApi : IAutodiscoveryApi
    {
        /// <summary>
        /// Each dependency passes through Validator.ValidateObject before it is stored, so a
        /// missing logger, factory or endpoint set fails at construction rather than on the first
        /// lookup.
        /// </summary>
        public AutodiscoveryApi(ILogger<AutodiscoveryApi> logger, IHttpClientFactory httpClientFactory, IAwEndpoints endpoints)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.Logger = logger;
            Validator.ValidateObject(httpClientFactory, nameof(httpClientFactory));
            this.HttpClientFactory = httpClientFactory;
            Validator.ValidateObject(endpoints, nameof(endpoints));
            this.Endpoints = endpoints;
        }

        private IAwEndpoints Endpoints { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private ILogger<AutodiscoveryApi> Logger { get; }

        public async Task<GreenBoxDomainLookupResponse> EmailDiscoveryAsync(string email)
        {
            try
            {
                var domain = this.GetDomainFromEmail(email);
                // An address the helper rejects comes back as an empty string, which skips the
                // request and falls through to the null return at the end.
                if (!string.IsNullOrWhiteSpace(domain))
                {
                    var uri = new Uri(this.Endpoints.AWEmailDiscoveryEndpoint(domain));
                    var httpClient = this.HttpClientFactory.CreateClient("HttpClient");
                    using var response = await httpClient.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        var result = await response.Content.ReadAsStringAsync();
                        // An empty body deserializes to null, so the caller gets the same null as
                        // for a failed status.
                        var content = JsonConvert.DeserializeObject<GreenBoxDomainLookupResponse>(result ?? string.Empty);

                        return content;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
            }

            return null;
        }

        public async Task<GroupIdLookupResponse> LookupGroupIdAsync(string email)
        {
            try
            {
                var domain = this.GetDomainFromEmail(email);

                if (!string.IsNullOrWhiteSpace(domain))
                {
                    var uri = new Uri(this.Endpoints.EmailGroupIdLookup(domain));
                    var httpClient = this.HttpClientFactory.CreateClient("HttpClient");
                    using var response = await httpClient.GetAsync(uri);
                    if (response.IsSuccessStatusCode)
                    {
                        string responseData = await response.Content.ReadAsStringAsync();
                        // Unlike EmailDiscoveryAsync, the body is passed to the deserializer
                        // without a null fallback.
                        var content = JsonConvert.DeserializeObject<GroupIdLookupResponse>(responseData);
                        return content;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogCritical(ex, "Exception");
            }

            return null;
        }

        private string GetDomainFromEmail(string emailId)
        {
            if (Regex.IsMatch(emailId, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*") || emailId.EndsWith("."))
            {
                string[] id = emailId.Split('@');

                if (id.Length >= 2)
                {
                    return id[1];
                }
            }

            return string.Empty;
        }
    }
}
