/*
 * Builds a SettingsProvider for one module id from the shared dependencies.
 */
namespace Intel.Ccs.Client.Settings
{
    internal interface ISettingsProviderFactory
    {
        SettingsProvider Create(DependencyHolder dependencyHolder, string moduleId);
    }
}
