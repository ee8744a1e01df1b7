/*
 * Wraps the Win32 registry behind IRegistryManager so callers can work through an interface
 * instead of calling RegistryKey directly. Base keys always come from the LocalMachine hive, in
 * the view that matches the OS bitness. Writes and key creation pass straight through to
 * RegistryKey. Reads go through GetValue, which converts the value, logs the outcome and returns
 * the caller's default instead of throwing.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.RegistryHelper
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Versioning;

    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;

    using EvviNo.Hub.HubApi.Common.Extensions;
    using EvviNo.Hub.Sdk.Validation;

    /// <summary>
    /// The registry manager that allows us to call the registry while unit testing.
    /// </summary>
    [ExcludeFromCodeCoverage] // Excluded because it is calling registry calls and cannot be unit-tested without OS Dependency.
    [SupportedOSPlatform("windows")]
    public class RegistryManager : IRegistryManager
    {
        private readonly ILogger<RegistryManager> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryManager"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public RegistryManager(ILogger<RegistryManager> logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
        }

        /// <inheritdoc/>
        public RegistryKey? OpenBaseKey()
        {
            // Only LocalMachine is opened here; the returned RegistryKey is IDisposable and is not
            // disposed by this class.
            var base_key = this.GetBaseKey(RegistryHive.LocalMachine);

            return base_key;
        }

        /// <inheritdoc/>
        public RegistryKey? OpenSubKey(RegistryKey? key, string name)
        {
            // A null key yields null instead of throwing; this single-argument overload opens the
            // subkey read-only.
            return key?.OpenSubKey(name);
        }

        /// <inheritdoc/>
        public RegistryKey CreateSubKey(RegistryKey key, string subkey)
        {
            return key.CreateSubKey(subkey);
        }

        /// <inheritdoc/>
        public RegistryKey CreateSubKey(RegistryKey key, string subkey, bool writable)
        {
            return key.CreateSubKey(subkey, writable);
        }

        /// <inheritdoc/>
        public bool HasValue(RegistryKey? key, string name)
        {
            // Value names are matched case-insensitively, so "Foo" finds "FOO"; a null key gives
            // false.
            var value = key?.GetValueNames()?.FirstOrDefault(x => x.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            return value != null;
        }

        /// <inheritdoc/>
        public void SetValue(RegistryKey key, string name, object value)
        {
            key.SetValue(name, value);
        }

        /// <inheritdoc/>
        public void SetValue(RegistryKey key, string name, object value, RegistryValueKind valueKind)
        {
            key.SetValue(name, value, valueKind);
        }

        /// <inheritdoc/>
        public T? GetValue<T>(RegistryKey? key, string name, T? defaultValue = default)
        {
            try
            {
                // A null key makes value null, which takes the "could not find" branch and ends
                // with defaultValue.
                object? value = key?.GetValue(name);

                if (value != null)
                {
                    // If conversion to T fails, an error is logged and the method falls through to
                    // return defaultValue.
                    if (value.TryConvert(out T? result))
                    {
                        this.logger.LogTrace("Found and converted {name} of type {type} from: {value} to {result}", name, typeof(T).Name, value, result);
                        return result;
                    }
                    else
                    {
                        this.logger.LogError("Error converting the value {name} to type {type}", name, typeof(T).Name);
                    }
                }
                else
                {
                    this.logger.LogTrace("Could not find {name} of type {type}", name, typeof(T).Name);
                }
            }
            catch (Exception x)
            {
                // Any exception while reading or converting is logged and swallowed, so callers
                // get defaultValue rather than an exception.
                this.logger.LogError(x, "Error getting or converting the value {name} to type {type}", name, typeof(T).Name);
            }

            return defaultValue;
        }

        /// <inheritdoc/>
        public void DeleteValue(RegistryKey? key, string name)
        {
            // A null key does nothing; otherwise RegistryKey.DeleteValue throws if the named value
            // does not exist.
            key?.DeleteValue(name);
        }

        private RegistryKey? GetBaseKey(RegistryHive hive)
        {
            // On a 64-bit OS the 64-bit view is forced, so a 32-bit process reads the same keys as
            // a 64-bit one instead of the redirected WOW6432Node ones.
            var registryView = System.Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            var baseKey = RegistryKey.OpenBaseKey(hive, registryView);

            return baseKey;
        }
    }
}
