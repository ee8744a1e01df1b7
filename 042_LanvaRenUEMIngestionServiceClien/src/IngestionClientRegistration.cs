using LanvaRen.UEM.IngestionService.Client.V1;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;

namespace LanvaRen.UEM.IngestionService.Client
{
    /// <summary>
    /// This class has extension methods defined for the IServiceCollection and
    /// is used to register the wrapper and its dependencies
    /// </summary>
    public static class IngestionClientRegistration
    {
        /// <summary>
        /// Registers the IngestionClient as singleton
        /// </summary>
        /// <param name="services">The IServiceCollection</param>
        /// <param name="baseUrl">The Ingestion Service Base Url</param>
        /// <param name="userAgent">The User Agent must be injected.</param>
        /// <returns>The IServiceCollection</returns>
        public static IServiceCollection Register(this IServiceCollection services, string baseUrl, string userAgent)
        {
            services.AddHttpClient("ingestion-api", httpClient =>
            {
                // Throws here if baseUrl is null or not an absolute URI, when the named client is
                // first created.
                httpClient.BaseAddress = new Uri(baseUrl);
                httpClient.DefaultRequestHeaders.Remove("User-Agent");
                httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
            });

            // The client is created on each call through the factory, so the singleton never holds
            // one HttpClient; base address and User-Agent come from the named configuration above.
            services.AddSingleton<IIngestionClient>(sp => new IngestionClient(() => sp.GetService<IHttpClientFactory>().CreateClient("ingestion-api")));
            return services;
        }

        /// <summary>
        /// Registers the IngestionClient as singleton
        /// </summary>
        /// <param name="services">The IServiceCollection</param>
        /// <param name="baseUrl">The Ingestion Service Base Url</param>
        /// <param name="userAgent">The User Agent must be injected.</param>
        /// <param name="httpClientFactory">The HTTP Client Factory must be injected</param>
        /// <returns>The IServiceCollection</returns>
        public static IServiceCollection Register(this IServiceCollection services, string baseUrl, string userAgent, IHttpClientFactory httpClientFactory)
        {
            // This overload skips AddHttpClient, so base address and User-Agent are carried by
            // IngestionClient and set per request instead of on the named client.
            services.AddSingleton<IIngestionClient>(sp => new IngestionClient(() => httpClientFactory.CreateClient("ingestion-api"), userAgent, baseUrl));
            return services;
        }
    }
}
