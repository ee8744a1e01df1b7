/*
 * Turns provider settings into one identifier record per provider, each read from a single value
 * under the local machine registry hive. GetThirdPartyProviderDetails drives the loop.
 * TrySplitRegistryPath, with StripLocalMachinePrefix, splits each configured path into a key and a
 * value name. TryReadIdentifier opens that key through the injected registry manager and reads the
 * value, and ConvertRegistryValueToIdentifier turns the raw value into text. A bad path, a missing
 * key or a read failure never stops the loop; that provider just gets a null identifier.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using System.Globalization;

    /// <summary>
    /// Extracts third-party endpoint provider identifiers from the Windows registry.
    /// </summary>
    public class ThirdPartyProviderExtractor : IThirdPartyProviderExtractor
    {
        private readonly IRegistryManager registryManager;
        private readonly ILogger<ThirdPartyProviderExtractor> logger;

        public ThirdPartyProviderExtractor(IRegistryManager registryManager, ILogger<ThirdPartyProviderExtractor> logger)
        {
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Retrieves identifier information for each configured third-party provider.
        /// </summary>
        /// <param name="providerConfigurations">Configured third-party providers.</param>
        /// <returns>List of provider details, with null identifiers when they cannot be derived.</returns>
        public IReadOnlyList<ThirdPartyProviderDetails> GetThirdPartyProviderDetails(
            IEnumerable<ThirdPartyProviderRegistryConfig> providerConfigurations)
        {
            var providerDetails = new List<ThirdPartyProviderDetails>();

            if (providerConfigurations == null || !providerConfigurations.Any())
            {
                // Return an empty list to signal no third-party providers are configured.
                return providerDetails;
            }

            // The output keeps the input's order and count: every configuration yields exactly one
            // entry. A null configuration gives an entry whose name and identifier are both null,
            // because its path fails to split.
            foreach (var config in providerConfigurations)
            {
                var providerKey = config?.ThirdPartyProvider;
                if (!TrySplitRegistryPath(config?.Registry, out var keyPath, out var valueName))
                {
                    this.logger.LogDebug(
                        "Invalid third-party registry path for provider {ProviderKey}. Path: {RegistryPath}",
                        providerKey,
                        config?.Registry);

                    providerDetails.Add(CreateProviderDetails(providerKey, null));
                    continue;
                }

                var identifier = this.TryReadIdentifier(providerKey, keyPath, valueName);
                this.logger.LogDebug(
                    "Third-party provider {ProviderKey}: identifier {Status}.",
                    providerKey,
                    identifier == null ? "not found" : "found");

                providerDetails.Add(CreateProviderDetails(providerKey, identifier));
            }

            return providerDetails;
        }

        private static ThirdPartyProviderDetails CreateProviderDetails(string providerName, string identifier)
            => new ThirdPartyProviderDetails { ThirdPartyProvider = providerName, ThirdPartyDeviceIdentifier = identifier };

        /// <summary>
        /// Registry values arrive as differently typed objects, so each shape gets a
        /// culture-invariant text form. For example, bytes {0x0A, 0xFF} become "0aff" and a string
        /// array {"a", "b"} becomes "a;b". A null raw value stays null, which the caller logs as
        /// "not found".
        /// </summary>
        private static string ConvertRegistryValueToIdentifier(object rawValue)
            => rawValue switch
            {
                null => null,
                string stringValue => stringValue,
                byte[] bytes => string.Concat(bytes.Select(b => b.ToString("x2", CultureInfo.InvariantCulture))),
                int intValue => intValue.ToString(CultureInfo.InvariantCulture),
                uint uintValue => uintValue.ToString(CultureInfo.InvariantCulture),
                long longValue => longValue.ToString(CultureInfo.InvariantCulture),
                ulong ulongValue => ulongValue.ToString(CultureInfo.InvariantCulture),
                string[] stringArray => string.Join(";", stringArray),
                _ => Convert.ToString(rawValue, CultureInfo.InvariantCulture),
            };

        /// <summary>
        /// Splits at the last backslash, so "HKLM\SOFTWARE\Vendor\Id" becomes key "SOFTWARE\Vendor"
        /// and value name "Id". After the prefix is removed, a path with no backslash, whose only
        /// backslash is its first character, or that ends in a backslash is rejected. So "HKLM\Id"
        /// returns false because only "Id" remains.
        /// </summary>
        private static bool TrySplitRegistryPath(string registryPath, out string keyPath, out string valueName)
        {
            keyPath = null;
            valueName = null;

            if (string.IsNullOrWhiteSpace(registryPath))
            {
                return false;
            }

            var normalizedPath = StripLocalMachinePrefix(registryPath.Trim());
            var lastSeparatorIndex = normalizedPath.LastIndexOf('\\');
            if (lastSeparatorIndex <= 0 || lastSeparatorIndex >= normalizedPath.Length - 1)
            {
                return false;
            }

            keyPath = normalizedPath.Substring(0, lastSeparatorIndex);
            valueName = normalizedPath.Substring(lastSeparatorIndex + 1);
            // Rejects whitespace-only parts that pass the index check, e.g. "HKLM\ \Id" leaves key
            // " ", so this returns false.
            return !string.IsNullOrWhiteSpace(keyPath) && !string.IsNullOrWhiteSpace(valueName);
        }

        /// <summary>
        /// Matching ignores case and also drops any extra leading backslashes after the prefix, so
        /// "hklm\\SOFTWARE" yields "SOFTWARE". Paths without either prefix are returned unchanged
        /// and are later opened relative to local machine.
        /// </summary>
        private static string StripLocalMachinePrefix(string path)
        {
            var prefix = new[] { "HKEY_LOCAL_MACHINE\\", "HKLM\\" }
                .FirstOrDefault(candidate => path.StartsWith(candidate, StringComparison.OrdinalIgnoreCase));

            return prefix == null ? path : path.Substring(prefix.Length).TrimStart('\\');
        }

        private string TryReadIdentifier(string providerKey, string registryKeyPath, string valueName)
        {
            try
            {
                // On 64-bit Windows the 64-bit view is requested explicitly, so a 32-bit agent
                // process reads the same keys as a 64-bit one rather than the redirected 32-bit
                // branch.
                var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (var subKey = this.registryManager.LocalMachineOpenSubKey(registryKeyPath, view))
                {
                    // A missing key is an expected case: it returns null without logging here, and
                    // the caller reports it as not found.
                    if (subKey == null)
                    {
                        return null;
                    }

                    var rawValue = this.registryManager.GetValue(subKey, valueName);
                    return ConvertRegistryValueToIdentifier(rawValue);
                }
            }
            catch (Exception ex)
            {
                // Any failure opening or reading is logged only at debug level and mapped to null,
                // so one unreadable provider cannot abort the whole list.
                this.logger.LogDebug(
                    ex,
                    "Failed to read registry value for provider {ProviderKey} at {RegistryKeyPath}\\{ValueName}.",
                    providerKey,
                    registryKeyPath,
                    valueName);

                return null;
            }
        }
    }
}
