using EvviNo.Hub.Sdk.Console.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Settings
{
    /// <summary>
    /// The console settings and the GreenBox settings of the app, held in one settings cache.
    /// </summary>
    public interface IApplicationSettings : IConsoleSettings, IGreenBoxSettings
    {
    }
}
