using System;
using System.Linq;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Collector.Interfaces;
using Intel.Ccs.Collector.Models;
using Intel.Ccs.Collector.Utils;
using Newtonsoft.Json;

namespace Intel.Ccs.Collector.Services;

/// <summary>
/// Configuration class
/// </summary>
public class ConfigurationService : IConfigurationService
{
    private readonly ILogger _logger;
    private readonly IJsonMerger _jsonMerger;
    private readonly IJsonConvertWrapper _jsonConvertWrapper;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationService"/> class.
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="jsonMerger"></param>
    /// <param name="jsonConvertWrapper"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public ConfigurationService(ILogger logger, IJsonMerger jsonMerger, IJsonConvertWrapper jsonConvertWrapper)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _jsonMerger = jsonMerger ?? throw new ArgumentNullException(nameof(jsonMerger));
        _jsonConvertWrapper = jsonConvertWrapper ?? throw new ArgumentNullException(nameof(jsonConvertWrapper));
    }

    /// <inheritdoc/>
    public string GetCollectorConfig(Intel.Ccs.Client.Abstractions.Settings settings)
    {
        if (settings == null)
        {
            _logger.LogMessage(LogLevel.Debug, "Settings could not be null");
            // Every failure path returns an empty string, which the caller treats as "skip this
            // run".
            return string.Empty;
        }

        // Deserialize the features settings
        if (!settings.FeaturesSettings.TryGet(out System.Collections.Generic.List<Models.FeatureSettings> features))
        {
            _logger.LogMessage(LogLevel.Debug, "Was not possible to deserialize the features settings");
            return string.Empty;
        }

        // validate if there are no other settings then return empty string
        if (features.Count == 0)
        {
            _logger.LogMessage(LogLevel.Debug, "No feature settings were found");
            return string.Empty;
        }

        // If no feature is enabled, the sequence yields null and an empty string is returned.
        // A single enabled feature is returned unmerged.
        var collectorConfig = features
            .Where(f => f.Enabled)
            .Select(f => f.Settings.CollectorConfig)
            .Where(c => c != null)
            .DefaultIfEmpty()
            .Aggregate((merged, next) => merged == null ? null : _jsonMerger.MergeJsonSettings(merged, next));

        if (collectorConfig == null)
        {
            _logger.LogMessage(LogLevel.Debug, "Was not able to get the collector configuration");
            return string.Empty;
        }
        
        // The merged configuration goes through CustomJsonConverter only if Newtonsoft is set up
        // to use it for this type.
        var json = _jsonConvertWrapper.SerializeObject(collectorConfig, Formatting.Indented);
        if (string.IsNullOrEmpty(json))
        {
            _logger.LogMessage(LogLevel.Debug, "Was not able to serialize the collector configuration");
            return string.Empty;
        }
        
        _logger.LogMessage(LogLevel.Debug, "Successfully retrieved the collector configuration");
        return json;
    }
}
