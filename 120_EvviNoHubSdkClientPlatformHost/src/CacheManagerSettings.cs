using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
  /// <summary>
  /// Holds settings to the data cache manager of the SDK
  /// </summary>
  public class CacheManagerSettings : CacheFileDbSettings
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public CacheManagerSettings() { }
  }
}
