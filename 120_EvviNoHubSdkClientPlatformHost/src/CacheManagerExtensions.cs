using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
  /// <summary>
  /// Holds extension methods to simplify code that interfaces directly with the ICacheManager interface
  /// </summary>
  public static class CacheManagerExtensions
  {
    /// <summary>
    /// Set the cache global settings, which are held in a data object named "$config" in the target cache
    /// </summary>
    /// <param name="o">The cahce manager interface instance</param>
    /// <param name="cacheName">The desired data cache name</param>
    /// <param name="settings">The desired settings</param>
    /// <param name="owner">The owner of the data</param>
    /// <returns>0 on success or an HRESULT error</returns>
    public static int SetCacheSettings(this ICacheManager o,
      string cacheName, CacheSettings settings, string owner = default(string))
    {
      // The settings are stored as an ordinary record under the reserved name "$config", so any
      // other caller writing that name in the same cache overwrites them.
      return o.SetCacheData(cacheName, "$config", settings, owner);
    }

    /// <summary>
    /// Set the cache global settings, which are held in a data object named "$config" in the target cache asynchronously
    /// </summary>
    /// <param name="o">The cahce manager interface instance</param>
    /// <param name="cacheName">The desired data cache name</param>
    /// <param name="settings">The desired settings</param>
    /// <param name="owner">The owner of the data</param>
    /// <returns>0 on success or an HRESULT error</returns>
    public static Task<int> SetCacheSettingsAsync(this ICacheManager o,
      string cacheName, CacheSettings settings, string owner = default(string))
    {
      return o.SetCacheDataAsync(cacheName, "$config", settings, owner);
    }

    /// <summary>
    /// Updates the cache's persistence setting where the cache
    /// </summary>
    /// <param name="o">The cach manager interface instance"</param>
    /// <param name="cacheName">The desired data cache name</param>
    /// <param name="value">The new persistence value</param>
    public static void SetCachePersistent(this ICacheManager o, string cacheName, bool value)
    {
      // A null Settings counts as not kept open, so every call then takes the short-lived provider
      // path below.
      if (o.Settings?.KeepOpen ?? false)
      {
        // The kept-open cache is not disposed here because the manager owns it and keeps it for
        // later calls.
        var cache = o.GetCache(cacheName, true);
        cache.SetPersistent(value, cache.Connection);
      }
      else using (var providerInstance = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = providerInstance.GetCache(cacheName, true))
        {
          cache.SetPersistent(value, cache.Connection);
        }
      }
    }

    /// <summary>
    /// Set data in the named data cache
    /// </summary>
    /// <typeparam name="_DataType">The type to serialize to JSON for the cache</typeparam>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired data cache name</param>
    /// <param name="dataName">The name to give with the data</param>
    /// <param name="data">The data to set</param>
    /// <param name="owner">The desired data owner</param>
    /// <returns>A 0 on success or a HRESULT error code</returns>
    public static int SetCacheData<_DataType>(this ICacheManager o, string cacheName, string dataName, _DataType data, string owner = default(string))
    {
      // The true argument asks for the cache to be created when missing, so a write never sees a
      // null cache, unlike the reads below.
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = o.GetCache(cacheName, true);
        return cache.SetData(dataName, data, owner, cache.Connection);
      }
      else using (var providerInstance = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = providerInstance.GetCache(cacheName, true))
        {
          return cache.SetData(dataName, data, owner, cache.Connection);
        }
      }
    }

    /// <summary>
    /// Set data in the named data cache asynchronously
    /// </summary>
    /// <typeparam name="_DataType">The type to serialize to JSON for the cache</typeparam>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired data cache name</param>
    /// <param name="dataName">The name to give with the data</param>
    /// <param name="data">The data to set</param>
    /// <param name="owner">The desired data owner</param>
    /// <returns>A 0 on success or a HRESULT error code</returns>
    public static async Task<int> SetCacheDataAsync<_DataType>(this ICacheManager o,
      string cacheName, string dataName, _DataType data, string owner = default(string))
    {
      // ConfigureAwait(false) is used on every await so the continuation does not need the
      // caller's synchronization context.
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = await o.GetCacheAsync(cacheName, true).ConfigureAwait(false);
        return await cache.SetDataAsync(dataName, data, owner, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        // The cache is awaited inside the using, so disposal waits until SetDataAsync has
        // finished.
        using (var cache = await provider.GetCacheAsync(cacheName, true).ConfigureAwait(false))
        {
          return await cache.SetDataAsync(dataName, data, owner, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Get a named data item from the specified cache
    /// </summary>
    /// <typeparam name="_DataType">The type of data to deserialize from JSON</typeparam>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The name of the item to get or null to get the last record added</param>
    /// <returns>A datum instance with the data for the desired item or null if it doesn't exist</returns>
    public static _DataType GetCacheData<_DataType>(this ICacheManager o, string cacheName, string dataName = default(string))
    {
      // Reads pass no create flag, so a missing cache yields null here and is turned into the
      // default value rather than created.
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = o.GetCache(cacheName);
        // For a reference type this returns null, and for a value type its default, so a zero or
        // false result cannot be told apart from a missing cache.
        if (null == cache) return default(_DataType);
        return cache.GetData<_DataType>(dataName, cache.Connection);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = provider.GetCache(cacheName))
        {
          return null == cache ? default(_DataType) : cache.GetData<_DataType>(dataName, cache.Connection);
        }
      }
    }

    /// <summary>
    /// Get a named data item from the specified cache asynchronously
    /// </summary>
    /// <typeparam name="_DataType">The type of data to deserialize from JSON</typeparam>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The name of the item to get or null to get the last record added</param>
    /// <returns>A datum instance with the data for the desired item or null if it doesn't exist</returns>
    public static async Task<_DataType> GetCacheDataAsync<_DataType>(this ICacheManager o,
      string cacheName, string dataName = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = await o.GetCacheAsync(cacheName).ConfigureAwait(false);
        if (null == cache) return default(_DataType);
        return await cache.GetDataAsync<_DataType>(dataName, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = await provider.GetCacheAsync(cacheName).ConfigureAwait(false))
        {
          // The null check sits inside the using, which is valid because disposing a null resource
          // is skipped by the language.
          if (null == cache) return default(_DataType);
          return await cache.GetDataAsync<_DataType>(dataName, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Get a record field from the named data item in the specified cache
    /// </summary>
    /// <typeparam name="_DataType">The type of data to deserialize from JSON for the field</typeparam>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="name">The name of the item to get</param>
    /// <param name="field">The name of the field within the item to access</param>
    /// <returns>The contents of the field of the item specified</returns>
    public static async Task<_DataType> GetCacheRecordFieldAsync<_DataType>(
        this ICacheManager o, string cacheName, string name, string field)
    {
      // A missing cache and a missing field both end in the default value, so the caller cannot
      // tell which one happened.
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = await o.GetCacheAsync(cacheName).ConfigureAwait(false);
        if (null == cache) return default(_DataType);
        return await cache.GetRecordFieldAsync<_DataType>(name, field, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = await provider.GetCacheAsync(cacheName).ConfigureAwait(false))
        {
          if (null == cache) return default(_DataType);
          return await cache.GetRecordFieldAsync<_DataType>(name, field, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Check if a specified data item exists
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The desired data name</param>
    /// <param name="dataHash">
    ///   Optionally pass the expected hash of the data item, in which case the extension will confirm
    ///   the name and hash both match in the database</param>
    /// <returns>True if the desired item exists, otherwise false</returns>
    public static bool GetCacheDataExists(this ICacheManager o, string cacheName, string dataName, string dataHash = default(string))
    {
      // A null dataHash is passed straight through, so whether it matches any hash is decided by
      // RecordExists.
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = o.GetCache(cacheName);
        // A cache that does not exist is reported as the record not existing, without creating the
        // cache.
        if (null == cache) return false;
        return cache.RecordExists(dataName, dataHash, cache.Connection);
      }
      else using (var providerInstance = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = providerInstance.GetCache(cacheName))
        {
          if (null == cache) return false;
          return cache.RecordExists(dataName, dataHash, cache.Connection);
        }
      }
    }

    /// <summary>
    /// Check if a specified data item exists asynchronously
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="name">The desired data name</param>
    /// <param name="dataHash">
    ///   Optionally pass the expected hash of the data item, in which case the extension will confirm
    ///   the name and hash both match in the database</param>
    /// <returns>True if the desired item exists, otherwise false</returns>
    public static async Task<bool> GetCacheDataExistsAsync(this ICacheManager o, string cacheName, string name, string dataHash = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = await o.GetCacheAsync(cacheName).ConfigureAwait(false);
        if (null == cache) return false;
        return await cache.RecordExistsAsync(name, dataHash, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = await provider.GetCacheAsync(cacheName).ConfigureAwait(false))
        {
          if (null == cache) return false;
          return await cache.RecordExistsAsync(name, dataHash, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Get the names of all the records in a cache
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The desired data name</param>
    /// <returns>The record names, or null if the cache doesn't exist</returns>
    public static List<string> GetCacheRecordNames(this ICacheManager o, string cacheName, string dataName = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        var cache = o.GetCache(cacheName);
        // Null means the cache itself is absent, which is a different result from an empty list
        // for a cache that holds no records.
        if (null == cache) return null;
        return cache.ListRecordNames(dataName, cache.Connection);
      }
      else using (var providerInstance = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = providerInstance.GetCache(cacheName))
        {
          if (null == cache) return null;
          return cache.ListRecordNames(dataName, cache.Connection);
        }
      }
    }

    /// <summary>
    /// Get the names of all the records in a cache asynchronously
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The desired data name</param>
    /// <returns>The record names, or null if the cache doesn't exist</returns>
    public static async Task<List<string>> GetCacheRecordNamesAsync(this ICacheManager o, string cacheName, string dataName = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        // The explicit false asks for an existing cache only, so a missing cache returns null here
        // instead of being created.
        var cache = await o.GetCacheAsync(cacheName, false).ConfigureAwait(false);
        if (null == cache) return null;
        return await cache.ListRecordNamesAsync(dataName, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = await provider.GetCacheAsync(cacheName).ConfigureAwait(false))
        {
          if (null == cache) return null;
          return await cache.ListRecordNamesAsync(dataName, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Update the cached data in the named data cache asynchronously
    /// </summary>
    /// <typeparam name="_DataType">The type to serialize to JSON for the cache</typeparam>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired data cache name</param>
    /// <param name="dataName">The name to give with the data</param>
    /// <param name="data">The data to set</param>
    /// <param name="existingDataHash">
    ///   The expected data hash value for the existing entry (pass null to match any)
    /// </param>
    /// <param name="owner">The desired data owner</param>
    /// <returns>A 0 on success or a HRESULT error code</returns>
    public static Task<int> UpdateCacheDataAsync<_DataType>(this ICacheManager o,
      string cacheName, string dataName, _DataType data,
      string existingDataHash = default(string), string owner = default(string))
    {
      // The data is turned into hub form here, and the result goes through UpdateCacheRecordAsync,
      // which picks the kept-open or short-lived path.
      var record = new CacheRecord
      {
        Name = dataName,
        Owner = owner,
        Data = EvviNo.Hub.Sdk.ClientPlatform.Api.Helpers.ToHubData(data),
      };
      // The existing hash is only passed along here, so a null value lets the update apply
      // whatever the stored hash is.
      return o.UpdateCacheRecordAsync(cacheName, record, existingDataHash);
    }

    /// <summary>
    /// Set a record in the specified data cache asynchronously
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="record">The record to add</param>
    /// <returns>The HRESULT of the operation, where S_OK (0) is success</returns>
    public static async Task<int> SetCacheRecordAsync(this ICacheManager o, string cacheName, CacheRecord record)
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        // The cache is created when missing, so the record can be stored even in a new cache.
        var cache = await o.GetCacheAsync(cacheName, true).ConfigureAwait(false);
        return await cache.SetRecordAsync(record, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = await provider.GetCacheAsync(cacheName, true).ConfigureAwait(false))
        {
          return await cache.SetRecordAsync(record, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Update a record in the specified data cache asynchronously
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="record">The record to update</param>
    /// <param name="existingDataHash">
    ///   The expected data hash value for the existing entry (pass null to match any)
    /// </param>
    /// <returns>The HRESULT of the operation, where S_OK (0) is success</returns>
    public static async Task<int> UpdateCacheRecordAsync(this ICacheManager o, string cacheName,
      CacheRecord record, string existingDataHash = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        // The cache is created when missing here too, so an update against a new cache reaches
        // UpdateRecordAsync rather than stopping at a null cache.
        var cache = await o.GetCacheAsync(cacheName, true).ConfigureAwait(false);
        return await cache.UpdateRecordAsync(record, existingDataHash, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = await provider.GetCacheAsync(cacheName, true).ConfigureAwait(false))
        {
          return await cache.UpdateRecordAsync(record, existingDataHash, cache.Connection).ConfigureAwait(false);
        }
      }
    }

    /// <summary>
    /// Delete the named data item(s) from the specified cache
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The name of the item to delete or null to remove the last added item</param>
    /// <returns>Returns 0 on success or an HRESULT code</returns>
    public static int DeleteCacheData(this ICacheManager o, string cacheName, string dataName = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        // A missing cache counts as success with 0, so deleting from a cache that does not exist
        // is not an error.
        var cache = o.GetCache(cacheName);
        if (null == cache) return 0;
        return cache.DeleteRecords(dataName, cache.Connection);
      }
      else using (var providerInstance = o.ProviderFactory.CreateProvider(false))
      {
        using (var cache = providerInstance.GetCache(cacheName))
        {
          if (null == cache) return 0;
          return cache.DeleteRecords(dataName, cache.Connection);
        }
      }
    }

    /// <summary>
    /// Delete the named data item(s) from the specified cache asynchronously
    /// </summary>
    /// <param name="o">The cache manager interface instance</param>
    /// <param name="cacheName">The desired cache name</param>
    /// <param name="dataName">The name of the item to delete or null to remove all entries</param>
    /// <returns>Returns 0 on success or an HRESULT code</returns>
    public static async Task<int> DeleteCacheDataAsync(this ICacheManager o, string cacheName, string dataName = default(string))
    {
      if (o.Settings?.KeepOpen ?? false)
      {
        // This kept-open path does not create a missing cache and returns 0 for it.
        var cache = await o.GetCacheAsync(cacheName).ConfigureAwait(false);
        if (null == cache) return 0;
        return await cache.DeleteRecordsAsync(dataName, cache.Connection).ConfigureAwait(false);
      }
      else using (var provider = o.ProviderFactory.CreateProvider(false))
      {
        // This short-lived path passes true and may create the cache before deleting, unlike the
        // kept-open path above.
        using (var cache = await provider.GetCacheAsync(cacheName, true).ConfigureAwait(false))
        {
          if (null == cache) return 0;
          return await cache.DeleteRecordsAsync(dataName, cache.Connection).ConfigureAwait(false);
        }
      }
    }
  }
}
