using System;
using System.Collections.Generic;
using System.Linq;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Collector.Interfaces;
using Intel.Ccs.Collector.Models;

namespace Intel.Ccs.Collector.Utils;

/// <summary>
/// Class to merge two JSON settings objects
/// </summary>
public class JsonMerger : IJsonMerger
{
    private readonly ILogger _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="JsonMerger"/> class.
    /// </summary>
    /// <param name="logger"></param>
    public JsonMerger(ILogger logger)
    {
        // Messages are logged here, so a logger is required.
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Merges two JSON settings objects.
    /// </summary>
    /// <param name="settings1"></param>
    /// <param name="settings2"></param>
    /// <returns>A merged object</returns>
    public CollectorConfig MergeJsonSettings(CollectorConfig settings1,
        CollectorConfig settings2)
    {
        if (settings1 == null)
        {
            _logger.LogMessage(LogLevel.Debug, "The first settings object is null, using the second settings");
            // Returning the other side lets a null configuration pass without a failed merge.
            return settings2;
        }

        if (settings2 == null)
        {
            _logger.LogMessage(LogLevel.Debug, "The second settings object is null, using the first settings");
            return settings1;
        }

        if (!AreValidConfigs(settings1, settings2))
        {
            _logger.LogMessage(LogLevel.Error, "The collector configurations are not valid to be merged.");
            // A null result ends the merge and makes the configuration service return empty.
            return null;
        }

        return CreateMergedSettings(settings1, settings2);
    }

    private bool AreValidConfigs(CollectorConfig feature1, CollectorConfig feature2)
    {
        // Check if the revision is the same
        if (feature1.Rev != feature2.Rev)
        {
            _logger.LogMessage(LogLevel.Debug,
                "The collector configurations must have the same '_rev' values to be merged.");
            return false;
        }
        
        // Check if the version is the same
        if (feature1.Ver != feature2.Ver)
        {
            _logger.LogMessage(LogLevel.Debug, "The collector configurations must have the same '_ver' values to be merged.");
            return false;
        }

        return true;
    }
    
    private CollectorConfig CreateMergedSettings(CollectorConfig settings1, CollectorConfig settings2)
    {
        var mergedIpfConfig = MergeIpfConfig(settings1.IpfConfig, settings2.IpfConfig);

        var merAndFinalSettings = new CollectorConfig
        {
            Rev = settings1.Rev,
            Ver = settings1.Ver,
            Blocks = settings1.Blocks.MergeDictionaries(settings2.Blocks,
                values =>
                {
                    var boolList = values.ToList();
                    // A block stays true only when both sides have the key and both are true. For
                    // example, true on one side only gives false.
                    return boolList.Count == 2 && boolList.All(v => v);
                }),
            FieldBlocks =  settings1.FieldBlocks.MergeLists(settings2.FieldBlocks, false),
            StatusBlocks =  settings1.StatusBlocks.MergeLists(settings2.StatusBlocks, false),
            Manufactures = settings1.Manufactures.MergeLists(settings2.Manufactures, true),
            EnableSettings = settings1.EnableSettings.MergeDictionaries(settings2.EnableSettings, values => values.Any(v => v)),
            Namespaces = settings1.Namespaces.MergeDictionaries(settings2.Namespaces, values => values.First()),

            IpfConfig = mergedIpfConfig,
            ProviderParameters = settings1.ProviderParameters.MergeDictionaries(settings2.ProviderParameters)
        };

        return merAndFinalSettings;
    }
    /// <summary>
    /// Merges the IPF configurations of two settings objects. The modules will be joined in a union operation.
    /// The children objects will be joined in a union operation, ensuring that the unique properties are preserved.
    /// </summary>
    /// <param name="ipfConfig1"></param>
    /// <param name="ipfConfig2"></param>
    /// <returns></returns>
    private static IpfConfig MergeIpfConfig(IpfConfig ipfConfig1, IpfConfig ipfConfig2)
    {
        // Body, Namespace and Children are assumed non-null once both configurations are present;
        // otherwise this throws.
        if (ipfConfig1 == null)
        {
            return ipfConfig2;
        }
        if (ipfConfig2 == null)
        {
            return ipfConfig1;
        }
        return new IpfConfig
        {
            SchemaType = ipfConfig1.SchemaType,
            SchemaRevision = ipfConfig1.SchemaRevision,
            Body = new Body
            {
                Modules = ipfConfig1.Body.Modules.Union(ipfConfig2.Body.Modules).ToList(),
                Namespace = new Models.Namespace
                {
                    Name = ipfConfig1.Body.Namespace.Name,
                    Class = ipfConfig1.Body.Namespace.Class,
                    Children = MergeChildren(ipfConfig1.Body.Namespace.Children, ipfConfig2.Body.Namespace.Children)
                }
            }
        };
    }
    /// <summary>
    /// Merges two collections of Children objects (Union).
    /// </summary>
    /// <param name="children1"></param>
    /// <param name="children2"></param>
    /// <returns>The children objects joined together and child joined by using the MergeChild method</returns>
    private static List<Children> MergeChildren(IEnumerable<Children> children1, IEnumerable<Children> children2)
    {
        // Children are grouped by Name only. The first of each group is changed in place, so
        // settings1's object is altered.
        return children1.Concat(children2)
            .GroupBy(child => child.Name)
            .Select(group =>
            {
                var aggregatedChild = group.First();
                foreach (var child in group.Skip(1))
                {
                    aggregatedChild.Child = MergeChild(aggregatedChild.Child, child.Child); 
                }
                return aggregatedChild;
            })
            .ToList();
    }

    /// <summary>
    /// Merges two lists of Child objects (Union).
    /// </summary>
    /// <param name="child1"></param>
    /// <param name="child2"></param>
    /// <returns></returns>
    private static List<Child> MergeChild(List<Child> child1, List<Child> child2)
    {
        if (child1 == null && child2 == null)
        {
            return new List<Child>();
        }

        if (child1 == null || child1.Count == 0)
        {
            return child2 ?? new List<Child>();
        }

        if (child2 == null || child2.Count == 0)
        {
            return child1;
        }

        // Union keeps the first of each Name/Class pair, so child1's entry wins.
        return child1.Union(child2, new ChildComparer()).ToList();
    }
}
