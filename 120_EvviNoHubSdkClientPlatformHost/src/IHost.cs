using Google.Protobuf.WellKnownTypes;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public delegate void ProtocolAuthenticated(object protocolContext, bool authenticationSuccess);

/// <summary>
/// This is the IPC SDK Host.
/// </summary>
public interface IHost : IDisposable
{
    /// <summary>
    /// Start is used to startup host.
    /// </summary>
    /// <returns></returns>
    Task<bool> StartAsync();

    /// <summary>
    /// Stop shuts down the protocol listeners and client connections.
    /// </summary>
    /// <returns></returns>
    Task Stop();

    /// <summary>
    /// PublishEvent is used to publish an event when target IPC-SDK client may not be listening.
    /// </summary>
    /// <param name="message">Message Contents</param>
    /// <returns></returns>
    Task<HubResponse> PublishEvent(string clientId, HubMessage message);

    /// <summary>
    /// PublishRequest is used to publish a request to target IPA-SDK client. Target listener is expected to respond within the X timeframe or
    /// seek.
    /// </summary>
    /// <param name="message">Hub message to publish</param>
    /// <returns>Hub client response</returns>
    Task<HubResponse> PublishRequest(string clientId, HubMessage message);

    /// <summary>
    /// Subscribes client to specific message names
    /// </summary>
    /// <param name="clientId">Id requesting client subscriptions</param>
    /// <param name="request">Subscription request</param>
    /// <returns></returns>
    Task<SubscribeRespsonse> Subscribe(string clientId, SubscribeRequest request);

    /// <summary>
    /// Unsubscribes client to specific message names
    /// </summary>
    /// <param name="clientId">Id requesting client subscriptions</param>
    /// <param name="request">Subscription request</param>
    /// <returns></returns>
    Task<SubscribeRespsonse> Unsubscribe(string clientId, UnsubscribeRequest request);

    /// <summary>
    /// Get the current client certificate
    /// </summary>
    /// <param name="location"></param>
    /// <returns></returns>
    HubCertificate GetClientCert(string location);

    Task<HubCertificate> GetClientCertAsync(string location);

    Task RevokeCertificateAsync(string location, bool immediate);

    ClientSettingsRequestNeededEvent OnClientSettingsRequestNeeded { get; set; }

/// <summary>
/// Occurranes after connect and authentication before starting message stream.
/// This is a nice place to establish the clients logger if it's per client.
/// </summary>
    event ProtocolAuthenticated OnProtocolAuthenticated;
}
