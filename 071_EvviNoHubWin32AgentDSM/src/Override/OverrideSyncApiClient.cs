using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync;
using LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace EvviNo.Hub.Win32Agent.DSM.Override
{
    /// <summary>
    /// Posts one batch of the device's override changes to the server's override sync endpoint. A 200/207 answer
    /// carries the sync response; any other answer returns the server's error code from the body, which the
    /// override sync orchestrator reads (2116 asks for a full sync).
    /// </summary>
    public class OverrideSyncApiClient : IOverrideSyncApiClient
    {
        private const string OverrideSyncUrl = "/devicesgateway/users/{0}/devices/{1}/override-sync";

        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;

        public OverrideSyncApiClient(IUemSecureRestClient restClient, IHelper helper)
        {
            this.restClient = restClient;
            this.helper = helper;
        }

        public async Task<(int statusCode, OverrideSyncResponse response, int? retryAfterSeconds)> PostOverrideSyncAsync(Guid userUuid, Guid deviceUuid, OverrideSyncRequest request, CancellationToken cancellationToken)
        {
            var url = $"https://{this.helper.GetServerName()}{string.Format(OverrideSyncUrl, userUuid, deviceUuid)}";
            using var body = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json");
            var response = await this.restClient.PostAsync(url, body, headers: new Dictionary<string, string> { { "Accept", "application/json" } }).ConfigureAwait(false);
            var content = response.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : string.Empty;
            var statusCode = (int)response.StatusCode;
            if (statusCode == 200 || statusCode == 207)
            {
                return (statusCode, string.IsNullOrWhiteSpace(content) ? null : JsonSerializer.Deserialize<OverrideSyncResponse>(content), null);
            }

            return (statusCode, null, ReadErrorCode(content));
        }

        private static int? ReadErrorCode(string content)
        {
            try
            {
                using var document = JsonDocument.Parse(content);
                return document.RootElement.ValueKind == JsonValueKind.Object
                    && document.RootElement.TryGetProperty("code", out var code)
                    && code.TryGetInt32(out var value) ? value : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
