using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client.Core
{
    /// <summary>
    /// Keeps a client connected: starts it with the stored settings and, when there are none or they no
    /// longer connect, requests new settings, waits for the response and starts the client with them.
    /// </summary>
    public class ClientConnectionHelper
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan ResponseTimeout = TimeSpan.FromMinutes(2);

        private readonly IClient client;
        private readonly IpcProtocol protocol;

        public ClientConnectionHelper(IClient client, IpcProtocol protocol)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            this.protocol = protocol;
        }

        public Func<ClientSettingsRequest, Task<bool>> OnClientSettingsRequestNeeded { get; set; }

        public Func<ClientSettingsRequest, Task<ClientSettingsResponse>> OnGetClientSettingsResponse { get; set; }

        public Func<ClientSettings, Task> OnClientSettingsAvailable { get; set; }

        public Func<Task<ClientSettings>> OnLoadStoredClientSettingsEvent { get; set; }

        public Func<Task> OnClearStoredSettingsEvent { get; set; }

        /// <summary>
        /// Returns once the client is connected, or when cancelled.
        /// </summary>
        public async Task StartAsync(CancellationToken cancellation)
        {
            var stored = OnLoadStoredClientSettingsEvent != null ? await OnLoadStoredClientSettingsEvent().ConfigureAwait(false) : null;
            if (stored != null && await ConnectAsync(stored).ConfigureAwait(false))
            {
                return;
            }

            while (!cancellation.IsCancellationRequested)
            {
                if (stored != null && OnClearStoredSettingsEvent != null)
                {
                    await OnClearStoredSettingsEvent().ConfigureAwait(false);
                    stored = null;
                }

                var request = new ClientSettingsRequest
                {
                    RequestId = Guid.NewGuid().ToString(),
                    Location = client.Location ?? string.Empty,
                    ProtocolType = protocol,
                };

                if (OnClientSettingsRequestNeeded != null && await OnClientSettingsRequestNeeded(request).ConfigureAwait(false))
                {
                    var settings = await WaitForSettingsAsync(request, cancellation).ConfigureAwait(false);
                    if (settings != null && await ConnectAsync(settings).ConfigureAwait(false))
                    {
                        if (OnClientSettingsAvailable != null)
                        {
                            await OnClientSettingsAvailable(settings).ConfigureAwait(false);
                        }

                        return;
                    }
                }

                await Task.Delay(PollInterval, cancellation).ConfigureAwait(false);
            }
        }

        private async Task<ClientSettings> WaitForSettingsAsync(ClientSettingsRequest request, CancellationToken cancellation)
        {
            var deadline = DateTime.UtcNow + ResponseTimeout;
            while (OnGetClientSettingsResponse != null && DateTime.UtcNow < deadline)
            {
                var response = await OnGetClientSettingsResponse(request).ConfigureAwait(false);
                if (response != null && response.Status != ClientSettingsStatus.Pending)
                {
                    if (response.Status == ClientSettingsStatus.Error)
                    {
                        return null;
                    }

                    var settings = new ClientSettings { Location = request.Location, Protocol = response.Protocol };
                    if (response.Certs != null || !string.IsNullOrEmpty(response.ClientSecret))
                    {
                        settings.Security = new ClientSecurity { Certs = response.Certs, ClientSecret = response.ClientSecret ?? string.Empty };
                    }

                    return settings;
                }

                await Task.Delay(PollInterval, cancellation).ConfigureAwait(false);
            }

            return null;
        }

        private async Task<bool> ConnectAsync(ClientSettings settings)
        {
            try
            {
                await client.StartAsync(settings).ConfigureAwait(false);
                return client.ConnectionState == HostConnectionState.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
