/*
 * Immutable bundle of settings returned by ISettingsProvider: client-wide values, per-feature
 * entries, module values and a last-update value for the module values.
 */
using System;
using System.Collections.Generic;

namespace Intel.Ccs.Client.Abstractions
{
  public class Settings
  {
    public IReadOnlyDictionary<string, object> ClientSettings { get; }
    public IReadOnlyList<FeatureSettings> FeaturesSettings { get; }
    public IReadOnlyDictionary<string, object> ModuleSettings { get; }
    public long ModuleSettingsLastUpdate { get; }

    public Settings(IReadOnlyDictionary<string, object> clientSettings,
      IReadOnlyList<FeatureSettings> featuresSettings,
      IReadOnlyDictionary<string, object> moduleSettings,
      long moduleSettingsLastUpdate)
    {
      // All three collections must be non-null or ArgumentNullException is thrown. The last-update
      // value is a plain long with no range check, assigned between the null checks.
      ClientSettings = clientSettings ?? throw new ArgumentNullException(nameof(clientSettings));
      ModuleSettingsLastUpdate = moduleSettingsLastUpdate;
      FeaturesSettings = featuresSettings ?? throw new ArgumentNullException(nameof(featuresSettings));
      ModuleSettings = moduleSettings ?? throw new ArgumentNullException(nameof(moduleSettings));
    }
  }
}
