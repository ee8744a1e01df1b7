using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Runtime.Versioning;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.DI
{
    /// <summary>
    /// Provides extension methods for registering GreenBox HTTP client services with dependency injection.
    /// </summary>
    /// <remarks>Use the methods in this class to configure and register HTTP client services and related
    /// delegating handlers for GreenBox integrations within an IServiceCollection. These methods simplify setup by
    /// encapsulating all required service registrations in a single call.</remarks>
    public static class GreenBoxHttpClientRegistration
    {
        public static IServiceCollection AddGreenBoxHttpClient(this IServiceCollection serviceCollection)
        {
            // Handlers added with AddHttpMessageHandler must be registered as transient, because
            // the client factory builds a new handler chain for each pipeline.
            serviceCollection.AddTransient<GreenBoxDelegatingHandler>();
            serviceCollection.AddTransient<GreenBoxAuthenticationDelegatingHandler>();
            serviceCollection.AddTransient<GreenBoxAuthenticationHeaderDelegatingHandler>();
            serviceCollection.AddTransient<GreenBoxAuthenticationBramelorDelegatingHandler>();
            serviceCollection.AddSingleton<IGreenBoxDelegatingHandlerHelper, GreenBoxDelegatingHandlerHelper>();

            // Register HttpClient for dependency injection
            serviceCollection.AddHttpClient("GreenBox")
                             .AddHttpMessageHandler<GreenBoxDelegatingHandler>();

            // Same base handler as "GreenBox", but redirect responses reach the caller unchanged
            // so the caller can inspect them.
            serviceCollection.AddHttpClient("GreenBoxNoRedirect")
                .ConfigurePrimaryHttpMessageHandler(sp =>
                {
                    // Replaces only the primary handler; the delegating handlers still run in
                    // front of it.
                    return new HttpClientHandler()
                    {
                        AllowAutoRedirect = false
                    };
                })
                .AddHttpMessageHandler<GreenBoxDelegatingHandler>();

            // Handlers run in the order added: GreenBoxDelegatingHandler is outermost and sees the
            // request first, then the authentication handler wraps the inner call.
            serviceCollection.AddHttpClient("GreenBoxAuth")
                            .AddHttpMessageHandler<GreenBoxDelegatingHandler>()
                            .AddHttpMessageHandler<GreenBoxAuthenticationDelegatingHandler>();

            // Extends the "GreenBoxAuth" chain with the header handler innermost, closest to the
            // network.
            serviceCollection.AddHttpClient("GreenBoxAuthHeader")
                             .AddHttpMessageHandler<GreenBoxDelegatingHandler>()
                             .AddHttpMessageHandler<GreenBoxAuthenticationDelegatingHandler>()
                             .AddHttpMessageHandler<GreenBoxAuthenticationHeaderDelegatingHandler>();

            // Uses the BRAMELOR authentication handler in place of
            // GreenBoxAuthenticationDelegatingHandler; the two are not chained together.
            serviceCollection.AddHttpClient("GreenBoxAuthBramelor")
                            .AddHttpMessageHandler<GreenBoxDelegatingHandler>()
                            .AddHttpMessageHandler<GreenBoxAuthenticationBramelorDelegatingHandler>();

            return serviceCollection;
        }
    }
}
