/*
 * Extends device settings with a settable console version and group ID.
 */
using System;

using EvviNo.Hub.Sdk.Settings;

namespace EvviNo.Hub.Sdk.Console.Settings;

public interface IConsoleSettings : IDeviceSettings
{
    Version ConsoleVersion { get; set; }

    string GroupId { get; set; }
}
