using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Storage;
using EvviNo.Hub.Sdk.Validation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EvviNo.Hub.Sdk.Settings
{
    /// <summary>
    /// This class represents a settings cache.
    /// </summary>
    public class SettingsCache : ISettingsCache
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsCache"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="isolatedStorage">The isolated storage.</param>
        public SettingsCache(Microsoft.Extensions.Logging.ILogger<SettingsCache> logger, IIsolatedStorage isolatedStorage)
        {
            // Same order as DeviceSettings: the logger is assigned before the storage is checked
            // so a storage failure can still be logged.
            try
            {
                Validator.ValidateObject(logger, nameof(logger));
                this.Logger = logger;

                Validator.ValidateObject(isolatedStorage, nameof(isolatedStorage));
                this.IsolatedStorage = isolatedStorage;
            }
            catch (Exception exception)
            {
                // In case the logger injection is what threw the exception,
                // we can at least try to log it safely.
                this.Logger?.LogCritical(exception, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Create the generic data cache to hold whatever.
        /// </summary>
        /// <remarks>The key and value are both generic objects.</remarks>
        public ConcurrentDictionary<string, object> DataCache { get; } = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Gets the isolated storage.
        /// </summary>
        protected IIsolatedStorage IsolatedStorage { get; }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        protected Microsoft.Extensions.Logging.ILogger Logger { get; }

        /// <summary>
        /// Deletes the cached value at the specified key.
        /// </summary>
        /// <remarks>
        /// If there is an exception, this will suppress it and log it. This will not throw an exception.
        /// </remarks>
        /// <param name="key">The key of the value to delete.</param>
        public void Delete(string key)
        {
            // Failures, including an invalid key, are logged and swallowed; callers never see an
            // exception.
            try
            {
                Validator.ValidateString(key, nameof(key));

                this.Logger.LogInformation("Removing key {key}.", key);
                // The memory entry is removed before storage so a failed storage removal still
                // leaves reads falling back to storage.
                this.DataCache.TryRemove(key, out _);

                this.IsolatedStorage.Remove(key);
            }
            catch (Exception exception)
            {
                this.Logger.LogCritical(exception, "Exception");
            }
        }

        /// <summary>
        /// Gets the cached value at the specified key.
        /// </summary>
        /// <remarks>
        /// Type does not need to declare [Serializable] in order to work.
        /// If there is an exception, this will suppress it and log it and return default(T).
        /// </remarks>
        /// <typeparam name="T">The specified type based on the value to cache.</typeparam>
        /// <param name="key">The key of the value to retrieve.</param>
        /// <returns>The object of type T.</returns>
        public T Get<T>(string key)
        {
            var result = default(T);
            try
            {
                this.Logger.LogInformation("Getting {key}.", key);
                    // A memory hit is returned as-is; if the cached object is not a T, the cast
                    // throws and the outer catch returns default.
                    if (this.DataCache.TryGetValue(key, out var value))
                    {
                        return (T)value;
                    }

                    var storedString = IsolatedStorage.Get(key);
                    // IIsolatedStorage returns an empty string for a missing key, so this skips
                    // parsing for absent values.
                    if (!string.IsNullOrEmpty(storedString))
                    {
                        var useXmlDocument = false;
                        try
                        {
                            // JSON is tried first because Set always writes JSON.
                            result = JsonConvert.DeserializeObject<T>(storedString);
                        }
                        catch (JsonReaderException)
                        {
                            // Only a JSON parse error falls back to XML; other JSON exceptions go
                            // to the outer catch.
                            useXmlDocument = true;
                        }

                        if (useXmlDocument)
                        {
                            try
                            {
                                result = this.Deserialize<T>(storedString, new List<Type>());
                                // A value read as XML is written back through Set, which stores it
                                // as JSON so later reads take the JSON path.
                                this.Set(key, result);
                            }
                            catch (Exception exception)
                            {
                                this.Logger.LogCritical(exception, "Exception");
                                return result;
                            }
                        }
                    }
            }
            catch (Exception exception)
            {
                this.Logger.LogCritical(exception, "Exception");
                return result;
            }

            // Whatever result was reached, including default after a miss, is cached,
            // so a missing key keeps returning default from memory.
            this.DataCache.AddOrUpdate(key, result, (string keyValue, object oldValue) => result);
            return result;
        }

        /// <summary>
        /// Get the deserialized value from cache or isolated storage
        /// </summary>
        /// <typeparam name="T">Type of object in key value</typeparam>
        /// <param name="key">name of key</param>
        /// <returns>The object of type T.</returns>
        public T GetDeserializedValue<T>(string key)
        {
            return Get<T>(key);
        }

        /// <summary>
        /// Sets or updates a value in the cache and isolated storage.
        /// </summary>
        /// <typeparam name="T">Type of object in key value</typeparam>
        /// <param name="key">name of key</param>
        /// <param name="value">value that needs to be cached/stored</param>
        public void SerializeUpdateValue<T>(string key, T value)
        {
            this.Set(key, value);
        }

        /// <summary>
        /// Stores a value at the specified key.
        /// </summary>
        /// <typeparam name="T">The specified type based on the value to set.</typeparam>
        /// <param name="key">The key of the value to store.</param>
        /// <param name="value">The value to store.</param>
        public void Set<T>(string key, T value)
        {
            try
            {
                Validator.ValidateString(key, nameof(key));

                this.Logger.LogInformation("Set {key}.", key);
                // A null value deletes the key instead of storing null.
                if (value == null)
                {
                    this.Delete(key);
                    return;
                }

                // Memory is updated before storage, so if serializing or writing fails the
                // in-memory value still differs from storage until restart.
                this.DataCache.AddOrUpdate(key, value, (string keyValue, object oldValue) => value);
                this.IsolatedStorage.Set(key, JsonConvert.SerializeObject(value));
            }
            catch (Exception exception)
            {
                this.Logger.LogCritical(exception, "Exception");
            }
        }

        /// <summary>
        /// This will attempt to deserialize the specified string to the specified object type.
        /// </summary>
        /// <typeparam name="T">The specified type to deserialize.</typeparam>
        /// <param name="xml">The specified string to deserialize.</param>
        /// <param name="objectTypes">The list of additional object types to deserialize (if any) to ensure operation safety.</param>
        /// <returns>The instantiated and deserialized object of type T.</returns>
        private T Deserialize<T>(string xml, List<Type> objectTypes)
        {
            using (var stringReader = new StringReader(xml))
            {
                // No extra types are ever passed here, so only T and the types it declares can be
                // read.
                var serializer = new XmlSerializer(typeof(T), objectTypes.ToArray());
                return (T)serializer.Deserialize(XmlReader.Create(stringReader));
            }
        }
    }
}
