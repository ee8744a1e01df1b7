/*
 * Holds the device HMAC key as bytes in memory, together with the authentication group identifier.
 * HmacHelper fills it through UpdateHmac after it saves a token, and empties it through
 * InvalidateHmac when a token is rejected. GetDeviceHmacAsync reloads the key from the handler
 * whenever the bytes are null or empty.
 */
namespace VELVEREN.Win32.Unified.Hmac
{
    using System.Linq;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Unified.Handlers;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class HmacUpdater : IHmacUpdater
    {
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<HmacUpdater> logger;
        private byte[] deviceHmacBytes;
        private string authenticationGroupIdentifier = "com.lanvaren.windowsprotectionagent";

        public HmacUpdater(IUnifiedHandler unifiedHandler, ILogger<HmacUpdater> logger)
        {
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
        }

        public void UpdateHmac(byte[] hmacBytes, string bundleId)
        {
            Enforce.NotNull(hmacBytes, nameof(hmacBytes));
            Enforce.NotNull(bundleId, nameof(bundleId));

            // The identifier starts at the field's initial value and is replaced on each
            // UpdateHmac; InvalidateHmac leaves it unchanged.
            this.authenticationGroupIdentifier = bundleId;
            this.deviceHmacBytes = hmacBytes;
        }

        public void InvalidateHmac()
        {
            this.deviceHmacBytes = null;
        }

        public async Task<string> GetDeviceUdidAsync()
        {
            return await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// When the handler returns a blank key, the method logs an error and returns the current
        /// field, which may be null or an empty array, so callers must handle both.
        /// </summary>
        public async Task<byte[]> GetDeviceHmacAsync()
        {
            if (this.deviceHmacBytes == null || !this.deviceHmacBytes.Any())
            {
                var hmacKey = await this.unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(hmacKey))
                {
                    this.deviceHmacBytes = System.Text.Encoding.UTF8.GetBytes(hmacKey);
                }
                else
                {
                    this.logger.LogError("Device HMAC array is empty.");
                }
            }

            return this.deviceHmacBytes;
        }

        public string GetAuthenticationGroupIdentifier()
        {
            return this.authenticationGroupIdentifier;
        }
    }
}
