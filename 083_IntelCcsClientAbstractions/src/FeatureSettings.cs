/*
 * Immutable record of one named feature, holding its settings map and on/off flag, all fixed at
 * construction.
 */
using System;
using System.Collections.Generic;

namespace Intel.Ccs.Client.Abstractions
{
  public class FeatureSettings
  {
    public string Name { get; }
    public bool Enabled { get; }
    public IReadOnlyDictionary<string, object> Settings { get; }

    public FeatureSettings(string name, IReadOnlyDictionary<string, object> settings, bool enabled)
    {
      // A null name or settings map throws ArgumentNullException; the dictionary reference is kept
      // as passed.
      Name = name ?? throw new ArgumentNullException(nameof(name));
      Settings = settings ?? throw new ArgumentNullException(nameof(settings));
      Enabled = enabled;
    }
  }
}
