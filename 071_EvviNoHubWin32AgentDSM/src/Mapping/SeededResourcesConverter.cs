/*
 * Three AutoMapper value converters turn the seeded-resources section of the V1, V2 and V3
 * resource metadata responses into a dictionary keyed by entity ResourceType. Each converter
 * builds a table of seven selectors, one for each resource list on its source, plus a function
 * that copies only Identifier into a new SeededResource, and hands both to a shared generic
 * helper. The helper runs each selector and keeps a key only for lists that hold at least one
 * item. The V3 converter reads its lists as V2 item models, so V2 and V3 differ only in the
 * container type.
 */
using AutoMapper;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Linq;
using System;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping
{
    /// <summary>
    /// Static utility class that provides common conversion logic for different versioned SeededResources models
    /// </summary>
    public static class SeededResourcesConverterHelper
    {
        /// <summary>
        /// Generic converter method that can handle different versioned ResourcesMetaDataResponseModel.SeededResources
        /// </summary>
        /// <typeparam name="TSeededResources">The source SeededResources type (V1 or V2)</typeparam>
        /// <typeparam name="TSeededResourceModel">The source seeded resource model type (V1 or V2)</typeparam>
        /// <param name="sourceMember">The source SeededResources object</param>
        /// <param name="mappingFunc">Function to map individual seeded resource model to entity</param>
        /// <param name="resourceSelectors">Dictionary of ResourceType to selector functions</param>
        /// <returns>Converted dictionary of ResourceType to SeededResource list</returns>
        public static Dictionary<ResourceType, List<SeededResource>> Convert<TSeededResources, TSeededResourceModel>(
            TSeededResources sourceMember,
            Func<TSeededResourceModel, SeededResource> mappingFunc,
            Dictionary<ResourceType, Func<TSeededResources, IEnumerable<TSeededResourceModel>>> resourceSelectors)
            where TSeededResources : class
        {
            // The dictionary is created before the null check, so a null source still yields an
            // empty, non-null result; absent types have no key, so lookups need TryGetValue or
            // ContainsKey.
            var resources = new Dictionary<ResourceType, List<SeededResource>>();

            if (sourceMember == null)
            {
                return resources;
            }

            // Selector keys are distinct, so each ResourceType is written at most once and no
            // entry overwrites another.
            foreach (var resourceSelector in resourceSelectors)
            {
                var models = resourceSelector.Value(sourceMember);
                // Null and empty lists are both skipped, so a type is either missing or maps to a
                // non-empty list: APPS with two items, SCRIPTS empty and the rest null give one
                // key, APPS, holding two SeededResource objects.
                if (models != null && models.Any())
                {
                    // ToList materialises the mapped items once, so the stored list does not run
                    // mappingFunc again on each enumeration.
                    resources[resourceSelector.Key] = models
                        .Select(mappingFunc)
                        .ToList();
                }
            }

            return resources;
        }
    }

    /// <summary>
    /// AutoMapper converter for ResourcesMetaDataResponseV2Model.SeededResources
    /// </summary>
    public class SeededResourcesV2ValueConverter : IValueConverter<ResourcesMetaDataResponseV2ModelSeededResources, Dictionary<ResourceType, List<SeededResource>>>
    {
        public Dictionary<ResourceType, List<SeededResource>> Convert(
            ResourcesMetaDataResponseV2ModelSeededResources sourceMember,
            ResolutionContext context)
        {
            // Only Identifier is copied; no other field of the source item is carried over.
            Func<SeededResourceV2Model, SeededResource> mappingFunc = source => new SeededResource
            {
                Identifier = source.Identifier
            };

            // Each key is the entity enum and each value reads the source property of the same
            // name; a list on the source that is not in this table is never read.
            var resourceSelectors = new Dictionary<ResourceType, Func<ResourcesMetaDataResponseV2ModelSeededResources, IEnumerable<SeededResourceV2Model>>>
            {
                { ResourceType.APPS, x => x.APPS },
                { ResourceType.PROFILES, x => x.PROFILES },
                { ResourceType.SCRIPTS, x => x.SCRIPTS },
                { ResourceType.PROVISIONING_PRODUCT, x => x.PROVISIONING_PRODUCT },
                { ResourceType.SENSORS, x => x.SENSORS },
                { ResourceType.TIME_WINDOW, x => x.TIME_WINDOW },
                { ResourceType.WORKFLOWS, x => x.WORKFLOWS },
            };

            // A null sourceMember is passed on as is, and the helper turns it into an empty
            // dictionary.
            return SeededResourcesConverterHelper.Convert(sourceMember, mappingFunc, resourceSelectors);
        }
    }

    /// <summary>
    /// AutoMapper converter for ResourcesMetaDataResponseV3Model.SeededResources
    /// </summary>
    public class SeededResourcesV3ValueConverter : IValueConverter<ResourcesMetaDataResponseV3ModelSeededResources, Dictionary<ResourceType, List<SeededResource>>>
    {
        public Dictionary<ResourceType, List<SeededResource>> Convert(
            ResourcesMetaDataResponseV3ModelSeededResources sourceMember,
            ResolutionContext context)
        {
            // The V3 lists are read as SeededResourceV2Model sequences, so the same item mapping
            // as V2 applies; only the outer container type changes.
            Func<SeededResourceV2Model, SeededResource> mappingFunc = source => new SeededResource
            {
                Identifier = source.Identifier
            };

            var resourceSelectors = new Dictionary<ResourceType, Func<ResourcesMetaDataResponseV3ModelSeededResources, IEnumerable<SeededResourceV2Model>>>
            {
                { ResourceType.APPS, x => x.APPS },
                { ResourceType.PROFILES, x => x.PROFILES },
                { ResourceType.SCRIPTS, x => x.SCRIPTS },
                { ResourceType.PROVISIONING_PRODUCT, x => x.PROVISIONING_PRODUCT },
                { ResourceType.SENSORS, x => x.SENSORS },
                { ResourceType.TIME_WINDOW, x => x.TIME_WINDOW },
                { ResourceType.WORKFLOWS, x => x.WORKFLOWS },
            };

            return SeededResourcesConverterHelper.Convert(sourceMember, mappingFunc, resourceSelectors);
        }
    }

    /// <summary>
    /// AutoMapper converter for ResourcesMetaDataResponseV1Model.SeededResources
    /// </summary>
    public class SeededResourcesValueConverter : IValueConverter<ResourcesMetaDataResponseV1ModelSeededResources, Dictionary<ResourceType, List<SeededResource>>>
    {
        public Dictionary<ResourceType, List<SeededResource>> Convert(
            ResourcesMetaDataResponseV1ModelSeededResources sourceMember,
            ResolutionContext context)
        {
            // V1 items are SeededResourceV1Model, but the selector table below has the same seven
            // keys as the V2 and V3 converters, so all three versions give dictionaries of the
            // same shape.
            Func<SeededResourceV1Model, SeededResource> mappingFunc = source => new SeededResource
            {
                Identifier = source.Identifier
            };

            var resourceSelectors = new Dictionary<ResourceType, Func<ResourcesMetaDataResponseV1ModelSeededResources, IEnumerable<SeededResourceV1Model>>>
            {
                { ResourceType.APPS, x => x.APPS },
                { ResourceType.PROFILES, x => x.PROFILES },
                { ResourceType.SCRIPTS, x => x.SCRIPTS },
                { ResourceType.PROVISIONING_PRODUCT, x => x.PROVISIONING_PRODUCT },
                { ResourceType.SENSORS, x => x.SENSORS },
                { ResourceType.TIME_WINDOW, x => x.TIME_WINDOW },
                { ResourceType.WORKFLOWS, x => x.WORKFLOWS },
            };

            return SeededResourcesConverterHelper.Convert(sourceMember, mappingFunc, resourceSelectors);
        }
    }
}
