using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.Hub.Sdk.Settings
{
    using System;

    /// <summary>
    /// This class represents the device settings.
    /// </summary>
    public abstract class DeviceSettings : IDeviceSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSettings"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="cache">The cache.</param>
        /// <remarks>
        /// This class is abstract to enforce making a platform specific class.
        /// </remarks>
        protected DeviceSettings(Microsoft.Extensions.Logging.ILogger<DeviceSettings> logger, ISettingsCache cache)
        {
            // The logger is checked first; if it is null, Logger stays null and the catch below
            // can only rethrow.
            try
            {
                Validator.ValidateObject(logger, nameof(logger));
                this.Logger = logger;

                Validator.ValidateObject(cache, nameof(cache));
                this.Cache = cache;
            }
            catch (Exception exception)
            {
                // The null-conditional keeps a null logger from causing a second exception that
                // would hide the first.
                this.Logger?.LogCritical(exception, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Gets or sets the device UDID.
        /// </summary>
        /// <remarks>
        /// Setting this value to null will remove it from the storage.
        /// </remarks>
        public string DeviceUdid
        {
            // Every property here uses its own name as the storage key, so renaming a property
            // orphans values already stored.
            get => this.Cache.Get<string>(nameof(this.DeviceUdid));
            set => this.Cache.Set(nameof(this.DeviceUdid), value);
        }

        /// <summary>
        /// Gets or sets the authentication source of the current session.
        /// </summary>
        public AuthenticationSource AuthenticationSource
        {
            // A missing or unreadable entry reads back as default, which is Unknown.
            get => this.Cache.Get<AuthenticationSource>(nameof(this.AuthenticationSource));
            set => this.Cache.Set(nameof(this.AuthenticationSource), value);
        }

        /// <summary>
        /// Gets or sets the MDM UDID.
        /// </summary>
        /// <remarks>
        /// This value is only needed if MDM enrollment is required.
        /// Setting this value to null will remove it from the storage.
        /// </remarks>
        public string MdmUdid
        {
            // Setting null deletes the entry through the cache rather than storing null.
            get => this.Cache.Get<string>(nameof(this.MdmUdid));
            set => this.Cache.Set(nameof(this.MdmUdid), value);
        }

        /// <summary>
        /// Gets the UDID of the device (or MDM UDID if set).
        /// </summary>
        /// <remarks>
        /// If the MDM UDID is set, this will return whatever value that is stored at object.MdmUdid.
        /// If the MDM UDID is not set, this will return whatever value is stored at object.DeviceUdid.
        /// </remarks>
        public string Udid => !string.IsNullOrWhiteSpace(this.MdmUdid) ? this.MdmUdid : this.DeviceUdid;

        /// <summary>
        /// Gets the bundle ID.
        /// </summary>
        public abstract string BundleId { get; }

        /// <summary>
        /// Gets or sets the User Agent string
        /// </summary>
        public string UserAgent
        {
            get => this.Cache.Get<string>(nameof(this.UserAgent));
            set => this.Cache.Set(nameof(this.UserAgent), value);
        }

        /// <summary>
        /// Gets or sets the Xsrf Token
        /// </summary>
        public string XsrfToken
        {
            // This token lives in the same cache and storage as the other values, and setting null
            // deletes it.
            get => this.Cache.Get<string>(nameof(this.XsrfToken));
            set => this.Cache.Set(nameof(this.XsrfToken), value);
        }

        /// <summary>
        /// Gets the settings cache.
        /// </summary>
        protected ISettingsCache Cache { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        protected ILogger<DeviceSettings> Logger { get; }
    }
}
