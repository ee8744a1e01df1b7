/*
 * Registers the event log clients with dependency injection. Each Register overload adds a
 * combined IEventLogServiceClient singleton and then chains RegisterEventLogWrite and
 * RegisterEventLogRead, so the write-only and read-only interfaces each get their own
 * EventLogServiceClient singleton. Writes go through the IIngestionClient registered by
 * IngestionClientRegistration. Reads get an HttpClient named "event-log-api" from a factory each
 * time the client invokes its delegate. The overloads that take an IHttpClientFactory use that
 * caller-supplied factory and pass the read base URL and user agent to the client constructor,
 * while the others resolve the factory from the container and configure the named client through
 * AddHttpClient.
 */
using LanvaRen.UEM.IngestionService.Client;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Net.Http;

namespace LanvaRen.UEM.EventLog.Client;

public static class EventLogServiceClientRegistration
{
    public static IServiceCollection Register(this IServiceCollection services,
        string eventLogWriteBaseUrl,
        string eventLogReadBaseUrl,
        string userAgent,
        IHttpClientFactory httpClientFactory)
    {
        IngestionClientRegistration.Register(services, eventLogWriteBaseUrl, userAgent, httpClientFactory)
        .AddSingleton<IEventLogServiceClient>(sp => new EventLogServiceClient(
        sp.GetService<IIngestionClient>(),
        () => httpClientFactory.CreateClient("event-log-api"),
        eventLogReadBaseUrl,
        userAgent));

        return services
            .RegisterEventLogWrite(eventLogWriteBaseUrl, userAgent, httpClientFactory)
            .RegisterEventLogRead(eventLogReadBaseUrl, userAgent, httpClientFactory);
    }

    public static IServiceCollection Register(this IServiceCollection services,
        string eventLogWriteBaseUrl,
        string eventLogReadBaseUrl,
        string userAgent)
    {
        IngestionClientRegistration.Register(services, eventLogWriteBaseUrl, userAgent)
        .AddSingleton<IEventLogServiceClient>(sp => new EventLogServiceClient(
        sp.GetService<IIngestionClient>(),
        () => sp.GetService<IHttpClientFactory>().CreateClient("event-log-api")))
        .AddHttpClient("event-log-api", c =>
        {
            c.BaseAddress = new Uri(eventLogReadBaseUrl);
            c.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
        });
        return services
            .RegisterEventLogWrite(eventLogWriteBaseUrl, userAgent)
            .RegisterEventLogRead(eventLogReadBaseUrl, userAgent);
    }

    public static IServiceCollection RegisterEventLogWrite(this IServiceCollection services,
        string eventLogWriteBaseUrl,
        string userAgent)
    {
        return IngestionClientRegistration.Register(services, eventLogWriteBaseUrl, userAgent)
        .AddSingleton<IEventLogServiceWriteClient>(sp => new EventLogServiceClient(
        sp.GetService<IIngestionClient>()));
    }

    public static IServiceCollection RegisterEventLogWrite(this IServiceCollection services,
        string eventLogWriteBaseUrl,
        string userAgent,
        IHttpClientFactory httpClientFactory)
    {
        return IngestionClientRegistration.Register(services, eventLogWriteBaseUrl, userAgent, httpClientFactory)
        .AddSingleton<IEventLogServiceWriteClient>(sp => new EventLogServiceClient(
        sp.GetService<IIngestionClient>()));
    }

    public static IServiceCollection RegisterEventLogRead(this IServiceCollection services,
        string eventLogReadBaseUrl,
        string userAgent)
    {
        services.AddSingleton<IEventLogServiceReadClient>(sp =>
            new EventLogServiceClient(
                () => sp.GetService<IHttpClientFactory>().CreateClient("event-log-api")));

        services.AddHttpClient("event-log-api", c =>
        {
            c.BaseAddress = new Uri(eventLogReadBaseUrl);
            // Configure actions for the same named client accumulate, and Register also adds a
            // User-Agent to "event-log-api", so removing the header first leaves a single
            // User-Agent value.
            c.DefaultRequestHeaders.Remove("User-Agent");
            c.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
        });
        return services;
    }

    public static IServiceCollection RegisterEventLogRead(this IServiceCollection services,
        string eventLogReadBaseUrl,
        string userAgent,
        IHttpClientFactory httpClientFactory)
    {
        services.AddSingleton<IEventLogServiceReadClient>(sp =>
            new EventLogServiceClient(
                () => httpClientFactory.CreateClient("event-log-api"),
                eventLogReadBaseUrl,
                userAgent));
        return services;
    }
}
