/*
 * Reads and writes values in the app's local settings store,
 * ApplicationData.Current.LocalSettings. Lookups can target a named sub-container, falling back to
 * the root container when the key is absent there. Feature flags are listed by key suffix.
 */
using System.Linq;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Windows.Storage;

namespace EvviNo.IntelligentHub.App.WinUI.Services;

public class LocalSettingsService : ILocalSettingsService
{
    public string? GetValue(string key)
    {
        // Null-conditional access returns null when there is no current ApplicationData or no
        // stored value.
        return ApplicationData.Current?.LocalSettings?.Values[key]?.ToString();
    }

    public string GetValue(string containerName, string key)
    {
        var defaultContainer = ApplicationData.Current.LocalSettings;
        // ApplicationDataCreateDisposition.Always opens the container or creates it, so even a
        // read creates the named container.
        var settingsContainer = defaultContainer.CreateContainer(containerName, ApplicationDataCreateDisposition.Always);

        string value = string.Empty;
        if (settingsContainer != null && settingsContainer.Values.TryGetValue(key, out var entry))
        {
            // The stored value must be a string. Any other type makes this cast throw.
            value = (string)entry;
        }
        else
        {
            // The key is missing from the named container, so the root container is read.
            // Convert.ToString turns a null there into an empty string.
            value = System.Convert.ToString(defaultContainer.Values[key]);
        }
        return value;
    }

    public void SetValue(string key, object value)
    {
        ApplicationData.Current.LocalSettings.Values[key] = value;
    }

    /// <summary>
    /// Returns the keys, not the values, of every entry whose name ends with "FeatureFlag". The
    /// match is case-sensitive.
    /// </summary>
    public IList<string> GetAllFeatureFlags() => ApplicationData.Current.LocalSettings.Values.Where(x => x.Key.EndsWith("FeatureFlag")).Select(x => x.Key).ToList();

    public void Remove(string key)
    {
        // The ContainsKey check makes removing an absent key a no-op.
        if (ApplicationData.Current.LocalSettings.Values.ContainsKey(key))
        {
            ApplicationData.Current.LocalSettings.Values.Remove(key);
        }
    }
}
