using System;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Settings;

namespace EvviNo.Hub.Application.Settings;

/// <summary>
/// Represents the application settings.
/// </summary>
public abstract class ApplicationSettings : DeviceSettings, IApplicationSettings
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationSettings" /> class.
    /// </summary>
    /// <param name="logger">The logger instance.</param>
    /// <param name="cache">The cache instance.</param>
    protected ApplicationSettings(ILogger<ApplicationSettings> logger, ISettingsCache cache) : base(logger, cache)
    {
    }

    /// <summary>
    /// Provides the authentication provider.
    /// </summary>
    public AuthenticationProvider AuthenticationProvider
    {
        get => Cache.Get<AuthenticationProvider>(nameof(AuthenticationProvider));
        set => Cache.Set(nameof(AuthenticationProvider), value);
    }

    /// <summary>
    /// Represents the current version of the console.
    /// </summary>
    public Version ConsoleVersion
    {
        get => Cache.Get<Version>(nameof(ConsoleVersion)) ?? new Version("0.0.0.0");
        set => Cache.Set(nameof(ConsoleVersion), value);
    }

    /// <summary>
    /// Defines the group id.
    /// </summary>
    public string? GroupId
    {
        // Null means no group has been stored.
        get => Cache.Get<string>(nameof(GroupId));
        set => Cache.Set(nameof(GroupId), value);
    }

    /// <summary>
    /// Provides the identity provider.
    /// </summary>
    public string? Idp
    {
        // Null means no identity provider has been stored.
        get => Cache.Get<string>(nameof(Idp));
        set => Cache.Set(nameof(Idp), value);
    }
}
