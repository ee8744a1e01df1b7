using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.GreenBox.Settings;

namespace EvviNo.Hub.Application.Settings;

/// <summary>
/// The settings of the application: the console settings and the GreenBox settings held in one
/// settings cache.
/// </summary>
public interface IApplicationSettings : IConsoleSettings, IGreenBoxSettings
{
}
