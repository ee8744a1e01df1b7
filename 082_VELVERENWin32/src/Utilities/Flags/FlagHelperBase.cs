using System;
using System.Globalization;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace VELVEREN.Win32.Utilities.Flags
{
    /// <summary>
    /// Keeps named flags as values of one local machine registry key, each holding the UTC time it was set
    /// (round-trip format), as the application deployment agent keeps its own flags.
    /// </summary>
    public abstract class FlagHelperBase : IFlagHelper
    {
        private readonly string flagsKey;
        private readonly IRegistryManager registryManager;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly ILogger logger;

        protected FlagHelperBase(string flagsKey, IRegistryManager registryManager, IDateTimeProvider dateTimeProvider, ILogger logger)
        {
            this.flagsKey = flagsKey;
            this.registryManager = registryManager;
            this.dateTimeProvider = dateTimeProvider;
            this.logger = logger;
        }

        public bool ClearFlag(string name)
        {
            try
            {
                registryManager.DeleteValue(flagsKey, name, false);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to clear flag {flag}.", name);
                return false;
            }
        }

        public bool GetFlag(string name, out DateTimeOffset createdTime)
        {
            createdTime = default;
            try
            {
                var value = registryManager.GetValue<string>(flagsKey, name, null);
                if (value == null)
                {
                    return false;
                }

                DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out createdTime);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to read flag {flag}.", name);
                return false;
            }
        }

        public bool HasFlag(string name) => GetFlag(name, out _);

        public bool SetFlag(string name, bool updateTime = true)
        {
            try
            {
                // An existing flag keeps its time unless updateTime is asked for.
                if (updateTime || registryManager.GetValue<string>(flagsKey, name, null) == null)
                {
                    registryManager.SetValue<string>(flagsKey, name, dateTimeProvider.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to set flag {flag}.", name);
                return false;
            }
        }
    }
}
