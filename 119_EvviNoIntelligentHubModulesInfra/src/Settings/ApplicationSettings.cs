/*
 * Adds four settings on top of DeviceSettings. Each one reads and writes the inherited Cache,
 * using its property name as the key.
 */
using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Settings
{
    public abstract class ApplicationSettings : DeviceSettings, IApplicationSettings
    {
        /// <summary>
        /// Hands the cache to DeviceSettings, which exposes it as Cache for every property below.
        /// </summary>
        protected ApplicationSettings(ILogger<ApplicationSettings> logger, ISettingsCache cache)
            : base(logger, cache)
        {
        }

        public AuthenticationProvider AuthenticationProvider
        {
            get => Cache.Get<AuthenticationProvider>(nameof(AuthenticationProvider));
            set => Cache.Set(nameof(AuthenticationProvider), value);
        }

        /// <summary>
        /// Gets or sets the console version
        /// </summary>
        public Version ConsoleVersion
        {
            get { return Cache.Get<Version>(nameof(ConsoleVersion)) ?? new Version("0.0.0.0"); }
            set { Cache.Set(nameof(ConsoleVersion), value); }
        }

        /// <summary>
        /// Gets or set product group id.
        /// </summary>
        public string GroupId
        {
            // Unlike ConsoleVersion, this has no fallback, so callers may receive null.
            get { return Cache.Get<string>(nameof(GroupId)); }
            set { Cache.Set(nameof(GroupId), value); }
        }

        /// <summary>
        /// Gets or Sets the Identity Provider Url
        /// </summary>
        public string Idp
        {
            get => Cache.Get<string>(nameof(Idp));

            set => Cache.Set(nameof(Idp), value);
        }
    }
}
