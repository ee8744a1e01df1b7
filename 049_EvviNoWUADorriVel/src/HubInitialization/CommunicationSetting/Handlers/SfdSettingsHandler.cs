/*
 * Accepts a client settings response for the agent only when its request id matches the pending id
 * stored as a feature value. It then stores the raw response and a derived ClientSettings message
 * as protobuf bytes, sets a last-updated flag and resets the pending id. UpdateSettingsAsync hands
 * the response to UpdateSettingsToSfdAsync, which runs SetSfdSettingsManually on a thread-pool
 * task and returns its result. InstantiateSfdApi creates a COM object from a fixed CLSID and
 * returns null on failure.
 */
using System.Runtime.InteropServices;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Google.Protobuf;
using Provider;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using File = System.IO.File;
using FileInfo = EvviNo.Hub.Sdk.ClientPlatform.Api.FileInfo;
using EvviNo.Hub.Win32Agent.Common.Util;
using Interop.LanvaRenMDM;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// Handler which updates Sfd settings from ClientSettings sent by host.
    /// </summary>
    public class SfdSettingsHandler : IClientSettingsHandler
    {
        /// <summary>
        /// Sfd registry setting key value pair.
        /// </summary>
        public const string HubSettingsRequestId = "HubSettingsRequestId";

        /// <summary>
        /// Settings value indicating hub settings are available in settings.
        /// </summary>
        public const string HubClientSettings = "Hub.Client.Settings";

        /// <summary>
        /// Settings value indicating the complete settings response message.
        /// </summary>
        public const string HubClientSettingsResponse = "Hub.Client.Settings.Response";

        /// <summary>
        /// Flag indicating hub settings were last updated.
        /// </summary>
        public const string HubSettingsLastUpdated = "HubSettingsLastUpdated";

        /// <summary>
        /// featureHelper reads and writes the feature key values, and sfdFlags sets and clears
        /// HubSettingsLastUpdated.
        /// </summary>
        private readonly IFeatureHelper featureHelper;
        private readonly ISfdFlagHelper sfdFlags;
        private readonly ILogger<SfdSettingsHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="SfdSettingsHandler"/> class.
        /// </summary>
        public SfdSettingsHandler(IFeatureHelper featureHelper, ISfdFlagHelper sfdFlags, ILogger<SfdSettingsHandler> logger)
        {
            this.featureHelper = featureHelper;
            this.sfdFlags = sfdFlags;
            this.logger = logger;
        }

        /// <summary>
        /// Updates Sfd settings from client settings response received.
        /// </summary>
        /// <param name="settingsResponse">Client settings response.</param>
        /// <returns>Boolean task indicating success or failure.</returns>
        public Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId)
        {
            // Delegates without an API instance, so the optional COM argument keeps its null
            // default.
            return this.UpdateSettingsToSfdAsync(settingsResponse);
        }

        /// <summary>
        /// Updates Sfd settings from client settings response received.
        /// </summary>
        /// <param name="settingsResponse">Client settings response.</param>
        /// <returns>Boolean task indicating success or failure.</returns>
        public Task<bool> UpdateSettingsToSfdAsync(ClientSettingsResponse settingsResponse, ILanvaRenMDMApi? lanvaRenMDMApi = null)
        {
            // This check runs on the calling thread, before Task.Run starts any work.
            Enforce.NotNull(settingsResponse, nameof(settingsResponse));
            // Task.Run moves the synchronous feature-value and flag writes off the caller's
            // thread; the task result is the boolean returned by the lambda.
            return Task.Run(() =>
            {
                var attemptedComCall = false;
                try
                {
                    logger.LogInformation("Setting sfd registry manually.");
                    attemptedComCall = true;
                    return this.SetSfdSettingsManually(settingsResponse);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Exception attempting to make COM call to Sfd.");

                    // Don't redo settign process when first attempt failed.
                    if (!attemptedComCall)
                    {
                        try
                        {
                            this.logger.LogError("Exception calling COM to update setting to Application deployment agent using API. Will set settings manually.");
                            return this.SetSfdSettingsManually(settingsResponse);
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e, "Exception attempting to manually set Sfd settings.");
                        }
                    }
                }

                return false;
            });
        }

        /// <summary>
        /// Activates the COM class registered for the CLSID through Type.GetTypeFromCLSID and
        /// Activator.CreateInstance. Any exception, such as the class not being registered, is
        /// logged and gives null.
        /// </summary>
        private ILanvaRenMDMApi? InstantiateSfdApi()
        {
            try
            {
                return (ILanvaRenMDMApi?)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("1F74F6FD-39CE-4EF6-97E4-08804EAC1B8E")));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to create SFD API instance.");
            }

            return null;
        }

        /// <summary>
        /// Sets Sfd settings from user settings.
        /// </summary>
        /// <param name="settingsResponse">User settings.</param>
        /// <returns>True when successful, false otherwise.</returns>
        public bool SetSfdSettingsManually(ClientSettingsResponse settingsResponse)
        {
            try
            {
                if (settingsResponse == null)
                {
                    logger.LogError("Settings response is null.");
                    return false;
                }

                logger.LogInformation("Setting SFD settings response manually. RequestId: {requestId}", settingsResponse.RequestId);

                // Null is passed as the default value, and the next check rejects both null and
                // empty.
                var pendingRequestId = this.featureHelper.GetSfdFeatureKeyValue<string>(HubSettingsRequestId, null);
                if (string.IsNullOrEmpty(pendingRequestId))
                {
                    logger.LogWarning("No current pending request for incoming response id: {requestId}", settingsResponse.RequestId);
                    return false;
                }

                // The string operator compares ordinally and case-sensitively, so a pending "abc"
                // rejects an incoming "ABC".
                if (pendingRequestId != settingsResponse.RequestId)
                {
                    logger.LogWarning("Incoming request id '{requestId} does not match expected id '{pendingRequestId}'", settingsResponse.RequestId, pendingRequestId);
                    return false;
                }

                // Location is fixed and Protocol is copied. Security data is added only when the
                // response carries a client certificate.
                var settings = new ClientSettings()
                {
                    Location = "SfdAgent",
                    Protocol = settingsResponse.Protocol,
                };
                if (settingsResponse.HasClientCert())
                {
                    settings.Security = new ClientSecurity()
                    {
                        Certs = settingsResponse.Certs,
                    };
                    // An empty or missing secret is left unset rather than copied.
                    if (!settingsResponse.ClientSecret.IsNullOrEmpty())
                    {
                        settings.Security.ClientSecret = settingsResponse.ClientSecret;
                    }
                }

                // The || short-circuits, so if the response write fails the derived settings are
                // not written. If only the second write fails, the response bytes stay stored
                // while the flag is cleared.
                if (!this.featureHelper.SetSfdFeatureKeyValue(HubClientSettingsResponse, settingsResponse.ToByteArray()) ||
                        !this.featureHelper.SetSfdFeatureKeyValue(HubClientSettings, settings.ToByteArray()))
                {
                    logger.LogError("Failed to set SFD hub settings value.");
                    // Clearing the flag keeps HubSettingsLastUpdated from reporting a successful
                    // update after a failed or partial write.
                    this.sfdFlags.ClearFlag(HubSettingsLastUpdated);
                    return false;
                }

                this.sfdFlags.SetFlag(HubSettingsLastUpdated);
                // The pending id is reset only after both writes succeed. If this leaves it null
                // or empty, later responses are rejected at the pending check until a new id is
                // stored.
                this.featureHelper.SetSfdFeatureKeyValue(HubSettingsRequestId, null);
                return true;
            }
            catch (Exception ex)
            {
                // Every exception inside this method ends in false, so callers get a result rather
                // than an exception.
                logger.LogError(ex, "Exception setting SFD settings.");
            }

            return false;
        }
    }
}
