namespace VELVEREN.Win32.Utilities
{
    using System;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using static VELVEREN.Win32.Utilities.Extensions.StringEnumExtension;
    using static EvviNo.Hub.Common.Extensions.CommonExtensions;

    /// <summary>
    /// Registry backed status manager for the HubAgentStatusType.
    /// </summary>
    public class HubAgentStatus : IHubAgentStatus
    {
        /// <summary>
        /// The registry value name for the status.
        /// </summary>
        public const string ValueName = "AgentStatus";

        private readonly StatusProvider statusProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubAgentStatus"/> class.
        /// </summary>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="logger">The logger.</param>
        public HubAgentStatus(IRegistryManager registryManager, ILogger<HubAgentStatus> logger)
        {
            statusProvider = new StatusProvider("SOFTWARE\\LANVAREN", registryManager, logger);
        }

        /// <inheritdoc />
        public HubAgentStatusType AgentStatus => statusProvider.GetStatus<HubAgentStatusType>(ValueName, out var createdTime);

        /// <inheritdoc />
        public HubAgentStatusType GetStatus(out DateTimeOffset createdTime)
        {
            return statusProvider.GetStatus<HubAgentStatusType>(ValueName, out createdTime);
        }

        /// <inheritdoc />
        public void SetStatus(HubAgentStatusType status)
        {
            statusProvider.SetStatus(ValueName, status);
        }
    }

    /// <summary>
    /// Manages a registry based <see cref="Enum"/> status.
    /// </summary>
    public class StatusProvider
    {
        private readonly string registryPath;
        private readonly IRegistryManager registryManager;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusProvider" /> class.
        /// </summary>
        /// <param name="registryPath">The registry path.</param>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="ArgumentNullException">
        /// registryPath
        /// or
        /// registryManager
        /// </exception>
        public StatusProvider(string registryPath, IRegistryManager registryManager, ILogger logger)
        {
            Enforce.NotNull(registryPath, nameof(registryPath));
            Enforce.NotNull(registryManager, nameof(registryManager));
            this.registryPath = registryPath;
            this.registryManager = registryManager;
            this.logger = logger;
        }

        /// <summary>
        /// Sets a named status.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type" /> of the status enum.</typeparam>
        /// <param name="name">The status name.</param>
        /// <param name="status">The status.</param>
        public void SetStatus<T>(string name, T status)
            where T : struct
        {
            try
            {
                using (RegistryKey baseKey = registryManager.OpenBaseKey())
                {
                    using (RegistryKey key = registryManager.CreateSubKey(baseKey, registryPath))
                    {
                        SetStatus(key, name, status);
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error setting {name}", name);
            }
        }

        /// <summary>
        /// Sets a named status given a registry context.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type" /> of the status enum.</typeparam>
        /// <param name="context">The registry key.</param>
        /// <param name="name">The status name.</param>
        /// <param name="status">The status.</param>
        public void SetStatus<T>(object context, string name, T status)
            where T : struct
        {
            try
            {
                var registryKey = (RegistryKey)context;

                var oldStatus = this.GetStatus<T>(registryKey, name, out var _);
                if (oldStatus.CastTo<int>() != status.CastTo<int>())
                {
                    logger.LogInformation("Setting {name} to: {status}", name, status);
                    registryManager.SetValue(registryKey, name, $"{status} {DateTime.UtcNow:u}");
                }
                else
                {
                    logger.LogInformation("{name} already set to: {status}", name, status);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error setting {name}", name);
            }
        }

        /// <summary>
        /// Gets a name status.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the status enum.</typeparam>
        /// <param name="name">The status name.</param>
        /// <param name="createdTime">The time the status was updated.</param>
        /// <returns>The status or the default.</returns>
        public T GetStatus<T>(string name, out DateTimeOffset createdTime)
            where T : struct
        {
            createdTime = DateTimeOffset.MinValue;
            try
            {
                using (RegistryKey baseKey = registryManager.OpenBaseKey())
                {
                    using (RegistryKey key = registryManager.OpenSubKey(baseKey, registryPath))
                    {
                        return key != null ? GetStatus<T>(key, name, out createdTime) : default;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error retrieving {name}.", name);
            }

            return default;
        }

        /// <summary>
        /// Gets a name status based on registry context.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the status enum.</typeparam>
        /// <param name="context">The registry key.</param>
        /// <param name="name">The status name.</param>
        /// <param name="createdTime">The time the status was updated.</param>
        /// <returns>The status or the default.</returns>
        public T GetStatus<T>(object context, string name, out DateTimeOffset createdTime)
            where T : struct
        {
            var key = (RegistryKey)context;
            createdTime = DateTimeOffset.MinValue;
            try
            {
                var value = key != null ? (string)registryManager.GetValue(key, name) : null;
                if (!value.IsNullOrEmpty())
                {
                    logger.LogTrace("Parsing found {name} status: {value}", name, value);
                    var values = value.Split(new[] { ' ' }, 2);
                    var status = values[0].ToEnum<T>(true);
                    if (values.Length > 1 && status.CastTo<int>() != 0)
                    {
                        DateTimeOffset.TryParse(values[1], out createdTime);
                    }

                    return values[0].ToEnum<T>(true);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error retrieving {name}.", name);
            }

            return default;
        }

        /// <summary>
        /// Clears a named status.
        /// </summary>
        /// <param name="name">The status name.</param>
        public virtual void Clear(string name)
        {
            try
            {
                logger.LogInformation("Clearing {name}", name);
                using (var local = registryManager.OpenBaseKey(RegistryHive.LocalMachine))
                {
                    using (var remove = local.OpenSubKey(registryPath, true))
                    {
                        remove?.DeleteValue(name, false);
                    }
                }

                logger.LogInformation("Cleared {name}", name);
            }
            catch (ArgumentException e)
            {
                logger.LogInformation(e, "Value not found for {name}", name);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error clearing {name}", name);
            }
        }
    }

    /// <summary>
    /// A type specific status provider.
    /// </summary>
    /// <typeparam name="T">The type of the status provider.</typeparam>
    /// <seealso cref="StatusProvider" />
    public class StatusProviderTyped<T> : StatusProvider
        where T : struct
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusProviderTyped{T}"/> class.
        /// </summary>
        /// <param name="name">The name of the status value.</param>
        /// <param name="registryPath">The registry path.</param>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="logger">The logger.</param>
        public StatusProviderTyped(string name, string registryPath, IRegistryManager registryManager, ILogger logger)
            : base(registryPath, registryManager, logger)
        {
            Name = name;
        }

        /// <summary>
        /// Gets the name of the status value.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the status of this status value.
        /// </summary>
        /// <param name="createdTime">The created time.</param>
        /// <returns>The status.</returns>
        public T GetStatus(out DateTimeOffset createdTime)
        {
            return GetStatus<T>(Name, out createdTime);
        }

        /// <summary>
        /// Gets the status of this status value given a registry context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="createdTime">The created time.</param>
        /// <returns>The status.</returns>
        public T GetStatus(object context, out DateTimeOffset createdTime)
        {
            return GetStatus<T>(context, Name, out createdTime);
        }

        /// <summary>
        /// Sets the status of this status value.
        /// </summary>
        /// <param name="status">The status.</param>
        public void SetTypedStatus(T status)
        {
            SetStatus(Name, status);
        }

        /// <summary>
        /// Sets the status of this status value given a valid registry context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="status">The status.</param>
        public void SetTypedStatus(object context, T status)
        {
            SetStatus(context, Name, status);
        }
    }
}
