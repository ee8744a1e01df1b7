/*
 * Reads and writes values in a named settings container inside another package's local application
 * data, located by its package family name. The public calls check their arguments, open that
 * package's ApplicationData, then read from or write to the "configuration" container under
 * LocalSettings. Failures are logged and turned into false or default instead of exceptions.
 * InitializeUiSettings uses the setter to push the IPC mode and an agent-verification flag to one
 * fixed package.
 */
using System;
using Windows.Foundation.Collections;
using Windows.Management.Core;
using Windows.Storage;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.FeatureHelper;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.Common.Util;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.Utilities.Hub
{
    public class UwpUtils : IUwpUtils
    {
        /// <summary>
        /// This is the name of the container at the root of the Application Folder (LocalSettings)
        /// of Hub.
        /// </summary>
        private const string ContainerName = "configuration";

        /// <summary>
        /// Read only by InitializeUiSettings, for the named-pipes feature key.
        /// </summary>
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<UwpUtils> logger;

        public UwpUtils(IFeatureHelper featureHelper, ILogger<UwpUtils> logger)
        {
            this.featureHelper = featureHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Throws on a null family name or key through Enforce, but returns false when the package
        /// data cannot be opened or the write fails.
        /// </summary>
        public bool SetContainerValue<T>(string packageFamilyName, string key, T value)
        {
            Enforce.NotNull(packageFamilyName, nameof(packageFamilyName));
            Enforce.NotNull(key, nameof(key));

            logger.LogInformation("Setting uwp container value. Family name: \"{packageFamilyName}\", Key: \"{key}\"", packageFamilyName, key);
            var applicationData = OpenApplicationData(packageFamilyName);
            if (applicationData == null)
            {
                logger.LogWarning("Failed to open Application Data for: {packageFamilyName}", packageFamilyName);
                return false;
            }

            return SetContainerValue(applicationData, key, value);
        }

        /// <summary>
        /// Returns default(T) when the package data, the container or the key is missing, or when
        /// the stored value cannot be cast to T.
        /// </summary>
        public T GetContainerValue<T>(string packageFamilyName, string key)
        {
            Enforce.NotNull(packageFamilyName, nameof(packageFamilyName));
            Enforce.NotNull(key, nameof(key));

            var applicationData = OpenApplicationData(packageFamilyName);
            if (applicationData == null)
            {
                logger.LogError("App not found.");
                return default;
            }

            var localSettings = applicationData.LocalSettings;
            try
            {
                // The Existing disposition throws instead of creating the container, so a read
                // never leaves an empty container behind; that not-found error is the one kept out
                // of the log.
                var container = localSettings.CreateContainer(ContainerName, ApplicationDataCreateDisposition.Existing);
                if (container.Values.ContainsKey(key))
                {
                    // This is an unboxing cast: a stored int read with T as long throws
                    // InvalidCastException, which the catch logs before default is returned.
                    return (T)container.Values[key];
                }
            }
            catch (Exception ex)
            {
                // Do not log the container not found exception, some container are not always available.
                if (ex.HResult != Win32Errors.ERROR_OBJECT_NOT_FOUND)
                {
                    logger.LogError(ex, "Failed to set container value: {key}", key);
                }
            }

            return default;
        }

        /// <inheritdoc/>
        public void InitializeUiSettings()
        {
            // The conditions short-circuit in order: on an Arm64 process the feature key is never
            // read, and because the feature key defaults to true, the context value is consulted
            // only when the key is explicitly false. Any exception is caught and logged, and the
            // bool results of both writes go unchecked.
            try
            {
                // Start IPC in named pipes mode when always arm64 or not configured or set to true via settings 
                bool useNamedPipes = RuntimeInformation.ProcessArchitecture == Architecture.Arm64
                    || featureHelper.GetFeatureKeyValue("HubNamedPipes", true)
                    || (
                        Utils.Context.TryGetValue("UseNamedPipes", out JToken token)
                        && token.ValueOrDefault<bool>());

                logger.LogInformation(
                    "Setting container value {pipeName} for app {familyName} to {useNamedPipes}",
                    "client.settings.usenamedpipes",
                    "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4",
                    useNamedPipes);

                // Both values go to the same package's configuration container; the named-pipes
                // flag is written first.
                SetContainerValue(
                    "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4",
                    "client.settings.usenamedpipes",
                    useNamedPipes);

                // Always writes true, whatever the named-pipes decision was.
                SetContainerValue(
                    "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4",
                    "client.settings.disableagentrunningverification",
                    true);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "InitializeUiSettings Exception");
            }
        }

        /// <summary>
        /// A null ApplicationData or LocalSettings leaves the container null and returns false; a
        /// null or empty key returns true without writing anything.
        /// </summary>
        private bool SetContainerValue<T>(ApplicationData applicationData, string key, T value)
        {
            var localSettings = applicationData?.LocalSettings;
            try
            {
                // The Always disposition creates the container when it is absent, unlike the
                // Existing disposition used for reads in GetContainerValue.
                var container = localSettings?.CreateContainer(ContainerName, ApplicationDataCreateDisposition.Always);

                if (container is null)
                {
                    logger.LogError("Failed to create container to set value: {key}", key);
                    return false;
                }

                if (!string.IsNullOrEmpty(key))
                {
                    container.Values[key] = value;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to set container value: {key}", key);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null instead of throwing, so both public methods can handle a missing or
        /// inaccessible package with a single null check.
        /// </summary>
        private ApplicationData OpenApplicationData(string packageFamilyName)
        {
            try
            {
                return ApplicationDataManager.CreateForPackageFamily(packageFamilyName);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to open Application Data for: {packageFamilyName}", packageFamilyName);
                return null;
            }
        }
    }
}
