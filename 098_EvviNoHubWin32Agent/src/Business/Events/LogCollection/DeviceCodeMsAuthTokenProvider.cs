using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;

using VELVEREN.Win32.Utilities.Wrapper.Abstract;

using Microsoft.Extensions.Logging;
using Microsoft.Identity.Client;

using Newtonsoft.Json.Linq;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    /// <summary>
    /// Defines authentication operations for Microsoft tenant(s) using the
    /// Microsoft Authentication Library (MSAL), including device code
    /// flow and token management.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceCodeMsAuthTokenProvider : IMsAuthTokenProvider
    {
        private readonly ILogger<DeviceCodeMsAuthTokenProvider> logger;
        private readonly string[] scopes;
        private readonly IPublicClientApplication publicClientApp;

        private string accessToken = string.Empty;
        private AuthenticationResult lastAuthResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceCodeMsAuthTokenProvider"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="fileSystemWrapper">The file system wrapper to access store credentials.</param>
        /// <param name="scopes">The required Microsoft Graph scopes.</param>
        public DeviceCodeMsAuthTokenProvider(ILogger<DeviceCodeMsAuthTokenProvider> logger, IFileSystemWrapper fileSystemWrapper, string[] scopes)
        {
            this.logger = logger;
            this.scopes = scopes;

            // Load client ID from store credentials and create public client application
            string clientId = GetHubClientId(fileSystemWrapper);
            this.publicClientApp = this.CreatePublicClientApplication(clientId);
        }

        /// <summary>
        /// Gets a value indicating whether the user is authenticated.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrWhiteSpace(this.accessToken)
            && (this.lastAuthResult?.ExpiresOn ?? System.DateTimeOffset.MinValue) > System.DateTimeOffset.UtcNow.AddMinutes(5);

        /// <summary>
        /// Gets the current access token.
        /// </summary>
        public string AccessToken => this.accessToken;

        /// <summary>
        /// Initiates the device code flow to acquire a Microsoft Graph access token.
        /// </summary>
        /// <returns>True if authentication was successful.</returns>
        public async Task<bool> AcquireTokenAsync()
        {
            try
            {
                if (this.publicClientApp == null)
                {
                    this.logger.LogError("Cannot acquire token: PublicClientApplication is not available");
                    return false;
                }

                // First try to get token silently from cache
                if (await this.AcquireTokenSilentlyAsync())
                {
                    return true;
                }

                // If silent acquisition fails, initiate device code flow
                var result = await this.publicClientApp
                    .AcquireTokenWithDeviceCode(this.scopes, callback =>
                    {
                        this.logger.LogInformation(
                            "Device code authentication required: {Message}",
                            callback.Message);
                        return Task.CompletedTask;
                    })
                    .ExecuteAsync()
                    .ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(result?.AccessToken))
                {
                    this.accessToken = result.AccessToken;
                    this.lastAuthResult = result;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error acquiring Microsoft authentication token");
                return false;
            }
        }

        /// <summary>
        /// Attempts to acquire a token silently from the cache.
        /// </summary>
        /// <returns>True if token was acquired silently.</returns>
        public async Task<bool> AcquireTokenSilentlyAsync()
        {
            try
            {
                if (this.publicClientApp == null)
                {
                    this.logger.LogError("Cannot acquire token silently: PublicClientApplication is not available");
                    return false;
                }

                var accounts = await this.publicClientApp.GetAccountsAsync();
                foreach (var account in accounts ?? Array.Empty<IAccount>())
                {
                    try
                    {
                        var result = await this.publicClientApp
                            .AcquireTokenSilent(this.scopes, account)
                            .ExecuteAsync()
                            .ConfigureAwait(false);

                        if (!string.IsNullOrWhiteSpace(result?.AccessToken))
                        {
                            this.accessToken = result.AccessToken;
                            this.lastAuthResult = result;
                            return true;
                        }
                    }
                    catch (MsalUiRequiredException ex)
                    {
                        // Silent acquisition failed, but we can try device code flow
                        this.logger.LogInformation(ex, "Silent acquisition failed for {Account}", account.Username);
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error acquiring token silently");
                return false;
            }
        }

        /// <summary>
        /// Refreshes the current token if possible.
        /// </summary>
        /// <returns>True if token was refreshed successfully.</returns>
        public async Task<bool> RefreshTokenAsync()
        {
            try
            {
                this.accessToken = string.Empty;
                this.lastAuthResult = null;
                return await this.AcquireTokenAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error refreshing Microsoft authentication token");
                return false;
            }
        }

        /// <summary>
        /// Clears the current authentication state and cache.
        /// </summary>
        public async Task ClearAuthenticationAsync()
        {
            try
            {
                if (this.publicClientApp == null)
                {
                    this.logger.LogWarning("Cannot clear authentication: PublicClientApplication is not available");
                    this.accessToken = string.Empty;
                    this.lastAuthResult = null;
                    return;
                }

                var accounts = await this.publicClientApp.GetAccountsAsync().ConfigureAwait(false);
                foreach (var account in accounts ?? Array.Empty<IAccount>())
                {
                    await this.publicClientApp.RemoveAsync(account).ConfigureAwait(false);
                }

                this.accessToken = string.Empty;
                this.lastAuthResult = null;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error clearing Microsoft authentication");
            }
        }

        /// <summary>
        /// Creates a PublicClientApplication for device code flow.
        /// </summary>
        /// <param name="clientId">The Microsoft application client ID.</param>
        /// <returns>The configured PublicClientApplication.</returns>
        private IPublicClientApplication CreatePublicClientApplication(string clientId)
        {
            try
            {
                return PublicClientApplicationBuilder
                    .Create(clientId)
                    .WithAuthority(AzureCloudInstance.AzurePublic, AadAuthorityAudience.AzureAdMultipleOrgs)
                    .Build();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error creating PublicClientApplication with client ID: {ClientId}. Authentication will be unavailable.", clientId);
                return null;
            }
        }

        /// <summary>
        /// Gets the Hub client ID from store credentials.
        /// </summary>
        /// <param name="fileSystemWrapper">The file system wrapper.</param>
        /// <returns>The Hub client ID.</returns>
        private string GetHubClientId(IFileSystemWrapper fileSystemWrapper)
        {
            try
            {
                // Try to read from store credentials file
                var storeCredentialsPath = Path.Combine(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Bin"), "StoreCredentials.json");
                if (fileSystemWrapper.IsFileExists(storeCredentialsPath))
                {
                    var credentialsJson = fileSystemWrapper.ReadAllText(storeCredentialsPath);
                    var jsonObj = JObject.Parse(credentialsJson);
                    var clientId = jsonObj["HubClientID"]?.ToString();
                    if (!string.IsNullOrEmpty(clientId))
                    {
                        this.logger.LogDebug("Loaded Hub client ID from store credentials file.");
                        return clientId;
                    }
                }

                // Fallback to default Hub client ID if not found in store credentials
                this.logger.LogWarning("Could not load Hub client ID from store credentials file, using default.");
                return "00000000-0000-0000-0000-000000000000";
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error loading Hub client ID from store credentials, using default.");
                return "00000000-0000-0000-0000-000000000000";
            }
        }
    }
}
