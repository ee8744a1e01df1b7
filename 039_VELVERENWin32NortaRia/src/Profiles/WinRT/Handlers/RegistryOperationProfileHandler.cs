/*
 * Applies registry operation profiles to the machine. A characteristic is parsed into a
 * RegistryOperationProfileEntity, and then each operation detail opens its hive and subkey and
 * either writes values (Replace) or deletes values or the whole key (Remove). Uninstall uses the
 * same path after every detail's action is forced to Remove. The group-id uninstall first rebuilds
 * a characteristic from the stored group settings XML. HKEY_CURRENT_USER changes go through the
 * IPC helper, and other hives are changed directly through the registry manager; the supported
 * entry points log failures and return a Failure result instead of throwing.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.RegistryOperation;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Xml.Linq;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Represents the custom registry operation profile handler for Windows RT.
    /// </summary>
    public class RegistryOperationProfileHandler : IProfileHandler
    {
        /// <summary>
        /// The registry manager opens, creates, writes and deletes keys for every hive except
        /// CurrentUser, and the registry helper maps hive names and converts value data.
        /// </summary>
        private readonly IRegistryManager registryManager;
        private readonly IRegistryHelper registryHelper;
        /// <summary>
        /// Used for every CurrentUser write and delete, because those never go through the registry
        /// manager.
        /// </summary>
        private readonly IIpcHelper ipcHelper;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<RegistryOperationProfileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryOperationProfileHandler"/> class.
        /// </summary>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="registryHelper">The registry helper.</param>
        /// <param name="ipcHelper">The IPC helper.</param>
        /// <param name="parserHelper">The parser helper.</param>
        /// <param name="profileHelper">The profile helper.</param>
        /// <param name="logger">The typed logger instance uniquely tied to the <see cref="RegistryOperationProfileHandler"/>.</param>
        public RegistryOperationProfileHandler(
            IRegistryManager registryManager,
            IRegistryHelper registryHelper,
            IIpcHelper ipcHelper,
            IParserHelper parserHelper,
            IProfileHelper profileHelper,
            ILogger<RegistryOperationProfileHandler> logger)
        {
            this.registryManager = registryManager;
            this.registryHelper = registryHelper;
            this.ipcHelper = ipcHelper;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            // isLocalEnforcement is ignored, and each detail's own action decides whether values
            // are written or removed.
            return this.InstallRegistryOperationProfileAsync(characteristic);
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            // Only the characteristic-based install is supported; this overload and the other
            // IPC-based entry points throw NotSupportedException.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public async Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            try
            {
                // If the parser returns a different entity type, the cast throws, and the catch
                // below turns that into a Failure result.
                var registryOperationProfileEntity = (RegistryOperationProfileEntity)this.parserHelper.GetProfileEntity(characteristic);

                // Rewrites the parsed entity in place so that the shared operation path deletes
                // the keys or values the profile describes, whatever action it was installed with.
                PrepareRegistryOperationForUninstall(registryOperationProfileEntity);

                return await this.PerformRegistryOperationAsync(registryOperationProfileEntity).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The null-conditional access lets the log call run even when the exception came
                // from a null characteristic.
                this.logger.LogError(
                    ex,
                    "Error while uninstalling registry operation profile. UUID: {Uuid}, Type: {Type}",
                    characteristic?.Uuid,
                    characteristic?.Type);

                return new()
                {
                    ExecutionStatus = ExecutionStatus.Failure,
                };
            }
        }

        /// <inheritdoc/>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                // The "characteristic" entry of the group settings is expected to hold the
                // characteristic XML that gets rebuilt below.
                var profileGroupSettings = await this.profileHelper.GetProfileGroupSettingsAsync(profileGroupId)
                    .ConfigureAwait(false);

                profileGroupSettings.TryGetValue("characteristic", out string characteristicValue);

                // A missing or blank entry means there is nothing to remove, so it counts as
                // success.
                if (string.IsNullOrWhiteSpace(characteristicValue))
                {
                    return new()
                    {
                        ExecutionStatus = ExecutionStatus.Success,
                    };
                }
                // Malformed XML throws here and ends as a Failure result through the catch block.
                XDocument doc = XDocument.Parse(characteristicValue);
                // Element only matches a root element named "characteristic"; any other root gives
                // null, and the stored string is then used unchanged as the payload.
                XElement characteristicNode = doc.Element("characteristic");

                XmlReader xmlReader = characteristicNode?.CreateReader();

                if (xmlReader != null)
                {
                    // MoveToContent skips the prolog so that ReadOuterXmlAsync returns only the
                    // element's markup, for example dropping an XML declaration in front of
                    // <characteristic uuid="a">.
                    xmlReader.MoveToContent();
                    characteristicValue = await xmlReader.ReadOuterXmlAsync().ConfigureAwait(false);
                }

                // The type is fixed so that the parser produces a registry operation entity, and
                // Uuid stays null when the root has no uuid attribute.
                var characteristic = new Characteristic()
                {
                    Payload = characteristicValue,
                    Type = "com.lanvaren.agent.registryoperation",
                    Uuid = characteristicNode?.Attribute("uuid")?.Value,
                    CompletePayLoad = characteristicValue,
                };

                return await this.UnInstallProfileAsync(characteristic)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occured while Removing registry key");

                return new()
                {
                    ExecutionStatus = ExecutionStatus.Failure,
                };
            }
        }

        /// <inheritdoc/>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        private static void PrepareRegistryOperationForUninstall(RegistryOperationProfileEntity registryOperationProfileEntity)
        {
            // A null entity or detail list is left as it is.
            if (registryOperationProfileEntity?.RegistryOperationDetails == null)
            {
                return;
            }

            foreach (var registryOperationDetail in registryOperationProfileEntity.RegistryOperationDetails)
            {
                registryOperationDetail.Action = RegistryActionType.Remove;
            }
        }

        private async Task<ExecutionResult> InstallRegistryOperationProfileAsync(Characteristic characteristic)
        {
            try
            {
                var registryOperationProfileEntity = (RegistryOperationProfileEntity)this.parserHelper.GetProfileEntity(characteristic);

                return await this.PerformRegistryOperationAsync(registryOperationProfileEntity)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError("{Exception}", ex);

                return new()
                {
                    ExecutionStatus = ExecutionStatus.Failure,
                };
            }
        }

        private async Task<ExecutionResult> PerformRegistryOperationAsync(RegistryOperationProfileEntity registryOperationProfileEntity)
        {
            try
            {
                // An empty detail list succeeds without opening any key, and a null list throws
                // and ends as Failure.
                if (!registryOperationProfileEntity.RegistryOperationDetails.Any())
                {
                    return new ExecutionResult
                    {
                        ExecutionStatus = ExecutionStatus.Success,
                    };
                }

                foreach (var registryOperationDetails in registryOperationProfileEntity.RegistryOperationDetails)
                {
                    // These locals are filled through ref by GetRegistrySubKey, and both the
                    // returned subkey and the base key are disposed by the using declarations at
                    // the end of each iteration.
                    var hive = default(Microsoft.Win32.RegistryHive);
                    RegistryKey baseKey = null;
                    string subKeyName = string.Empty;
                    using RegistryKey subKey = this.GetRegistrySubKey(registryOperationDetails, ref hive, ref baseKey, ref subKeyName);
                    using RegistryKey ownedBaseKey = baseKey;

                    // Actions other than Replace and Remove are skipped and still reported as
                    // success.
                    if (registryOperationDetails.Action == RegistryActionType.Replace)
                    {
                        await this.PerformRegistryReplaceActionAsync(
                            registryOperationDetails,
                            hive,
                            subKey,
                            subKeyName)
                            .ConfigureAwait(false);
                    }
                    else if (registryOperationDetails.Action == RegistryActionType.Remove)
                    {
                        // The base key is passed because deleting the whole subkey happens on its
                        // parent.
                        await this.PerformRegistryRemoveActionAsync(
                            registryOperationDetails,
                            hive,
                            baseKey,
                            subKey,
                            subKeyName)
                            .ConfigureAwait(false);
                    }
                }

                // Reached only when every detail completes; the first exception stops the loop and
                // leaves earlier details applied.
                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Success,
                };
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while performing Registry operation");

                return new ExecutionResult()
                {
                    ExecutionStatus = ExecutionStatus.Failure,
                };
            }
        }

        private RegistryKey GetRegistrySubKey(RegistryOperationDetails registryOperationDetails, ref RegistryHive hive, ref RegistryKey baseKey, ref string subKeyName)
        {
            // Only the text before the first backslash is passed to GetRegistryHive to pick the
            // hive.
            hive = this.registryHelper.GetRegistryHive(registryOperationDetails.RegistryPath.Split('\\')[0]);

            // Keeps everything after the first backslash, so "HIVE\Software\App" gives
            // "Software\App"; with no backslash, IndexOf returns -1, the start index becomes 0,
            // and the whole path is used.
            subKeyName = registryOperationDetails.RegistryPath.Substring(registryOperationDetails.RegistryPath.IndexOf('\\') + 1);

            baseKey = this.registryManager.OpenBaseKey(hive);

            // The subkey is opened for writing because both set and delete operations are run on
            // it.
            RegistryKey subKey = this.registryManager.OpenSubKey(baseKey, subKeyName, true);

            // A missing key is created only outside CurrentUser and only for non-Remove actions.
            // The result can therefore be null for CurrentUser, which uses IPC, and for removals
            // of absent keys.
            if (subKey == null && hive != RegistryHive.CurrentUser && registryOperationDetails.Action != RegistryActionType.Remove)
            {
                subKey = this.registryManager.CreateSubKey(baseKey, subKeyName);
            }

            return subKey;
        }

        private async Task PerformRegistryReplaceActionAsync(
            RegistryOperationDetails registryOperationDetails,
            RegistryHive hive,
            RegistryKey subKey,
            string subKeyName)
        {
            foreach (var registryKeyDetails in registryOperationDetails.Value)
            {
                // A null type throws from ToLowerInvariant inside GetDataType, while an
                // unrecognised type maps to Unknown and is rejected just below.
                var dataType = this.GetDataType(registryKeyDetails.Type);

                if (dataType == RegistryValueKind.Unknown)
                {
                    // Throwing here aborts this detail and all remaining ones, while values
                    // already written stay in place.
                    throw new RegistryOperationException($"Failed to cast data of type {dataType}");
                }

                // Conversion runs before the hive check, so bad data aborts even for CurrentUser,
                // which is sent the raw Data string rather than the converted value.
                var data = this.registryHelper.ConvertDataToRegistryDataType(registryKeyDetails.Data, dataType);

                // A false reply from the IPC update is turned into an exception, so a failed
                // CurrentUser write fails the whole operation.
                if (hive == RegistryHive.CurrentUser && !await this.ipcHelper.UpdateRegistryKeyForHkcuAsync(
                        subKeyName,
                        registryKeyDetails.Name,
                        registryKeyDetails.Data,
                        dataType)
                        .ConfigureAwait(false))

                {
                    throw new RegistryOperationException($"Failed to update registry key in HKCU: {subKeyName}, {registryKeyDetails.Name}");
                }

                if (hive != RegistryHive.CurrentUser)
                {
                    // subKey was opened or created writable by GetRegistrySubKey for
                    // non-CurrentUser hives.
                    this.registryManager.SetValue(subKey, registryKeyDetails.Name, data, dataType);
                }
            }
        }

        private async Task PerformRegistryRemoveActionAsync(
            RegistryOperationDetails registryOperationDetails,
            RegistryHive hive,
            RegistryKey baseKey,
            RegistryKey subKey,
            string subKeyName)
        {
            // An empty value list means the whole subkey is deleted; for CurrentUser this is
            // signalled by passing an empty value name over IPC.
            if (!registryOperationDetails.Value.Any())
            {
                if (hive == RegistryHive.CurrentUser && !await this.ipcHelper.DeleteKeyFromHkcuRegistryAsync(subKeyName, string.Empty)
                    .ConfigureAwait(false))
                {
                    throw new RegistryOperationException($"Failed to delete registry key from HKCU: {subKeyName}");
                }

                if (hive != RegistryHive.CurrentUser)
                {
                    this.registryManager.DeleteSubKey(baseKey, subKeyName, false);
                }
            }

            // Each listed name is deleted as a value under the subkey, and with an empty list this
            // loop does not run.
            foreach (var registryKeyName in registryOperationDetails.Value.Select(registryKeyDetails => registryKeyDetails.Name))
            {
                if (hive == RegistryHive.CurrentUser && !await this.ipcHelper.DeleteKeyFromHkcuRegistryAsync(subKeyName, registryKeyName).ConfigureAwait(false))
                {
                    throw new RegistryOperationException($"Failed to delete registry key from HKCU: {subKeyName}, {registryKeyName}");
                }

                // subKey is null when the key did not exist, because removals never create it, so
                // there is nothing to delete.
                if (hive != RegistryHive.CurrentUser && subKey != null)
                {
                    this.registryManager.DeleteValue(subKey, registryKeyName, false);
                }
            }
        }

        private RegistryValueKind GetDataType(string type)
        {
            // Matching is case-insensitive, so "DWord" or "DWORD" both map to
            // RegistryValueKind.DWord.
            switch (type.ToLowerInvariant())
            {
                case "unknown":
                    {
                        return RegistryValueKind.Unknown;
                    }

                case "string":
                    {
                        return RegistryValueKind.String;
                    }

                case "expandstring":
                    {
                        return RegistryValueKind.ExpandString;
                    }

                case "binary":
                    {
                        return RegistryValueKind.Binary;
                    }

                case "dword":
                    {
                        return RegistryValueKind.DWord;
                    }

                case "multistring":
                    {
                        return RegistryValueKind.MultiString;
                    }

                case "qword":
                    {
                        return RegistryValueKind.QWord;
                    }

                // Unrecognised names map to Unknown, which PerformRegistryReplaceActionAsync
                // treats as an error.
                default:
                    {
                        return RegistryValueKind.Unknown;
                    }
            }
        }
    }

    /// <summary>
    /// Represents an exception that occurs while performing registry operations.
    /// </summary>
    [Serializable]
    public class RegistryOperationException : Exception
    {
        /// <summary>
        /// Thrown by the replace and remove steps to abort the operation, and caught in
        /// PerformRegistryOperationAsync, where it becomes a Failure result.
        /// </summary>
        public RegistryOperationException()
        {
        }

        public RegistryOperationException(string message)
            : base(message)
        {
        }

        public RegistryOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The serialization constructor goes with the Serializable attribute so that the
        /// exception's state can be restored by serialization.
        /// </summary>
        protected RegistryOperationException(SerializationInfo info, StreamingContext streamingContext)
            : base(info, streamingContext)
        {
        }
    }
}
