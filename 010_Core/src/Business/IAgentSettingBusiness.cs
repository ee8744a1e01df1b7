using Core.Provider;

namespace Core.Business
{
    /// <summary>
    /// The agent settings as the business code reads and writes them: the store of
    /// <see cref="IAgentSettingsProvider"/>, with the typed readers of <see cref="IAgentSettingsProviderExtensions"/>.
    /// </summary>
    public interface IAgentSettingBusiness : IAgentSettingsProvider
    {
    }
}
