/*
 * Converts between the stored Override form and OverrideModel in both directions. The stored form
 * keeps metadata as a JSON string and flattens the source and resource identifier into separate
 * fields. The model instead holds a dictionary, a Source object and an optional
 * ResourceIdentifier. Newtonsoft.Json handles the metadata both ways, and the list overloads map
 * each item in order into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;

    public static class OverrideMapperExtensions
    {
        public static List<OverrideModel> ToOverrideModels(this IEnumerable<Override> overrides)
        {
            return overrides.Select(x => x.ToOverrideModel()).ToList();
        }

        public static List<Override> ToOverrides(this IEnumerable<OverrideModel> overrideModels)
        {
            return overrideModels.Select(x => x.ToOverride()).ToList();
        }

        /// <summary>
        /// The Source object is always created, even when the stored source type and info are null,
        /// and a null TenantUuid becomes Guid.Empty.
        /// </summary>
        public static OverrideModel ToOverrideModel(this Override sourceOverride)
        {
            var overrideModel = new OverrideModel()
            {
                DeviceUuid = sourceOverride.DeviceUuid,
                ResourceUuid = sourceOverride.ResourceUuid,
                UserUuid = sourceOverride.UserUuid,
                TenantUuid = sourceOverride.TenantUuid ?? Guid.Empty,
                CreatedTime = sourceOverride.CreatedTime,
                LastModifiedTime = sourceOverride.LastModifiedTime,
                OverrideType = sourceOverride.OverrideType,
                Policy = sourceOverride.Policy,
                ResourceType = sourceOverride.ResourceType,
                Status = sourceOverride.Status,
                Target = sourceOverride.Target,
                Version = sourceOverride.Version,
                ActionType = sourceOverride.ActionType,
                Source = new Source
                {
                    Type = sourceOverride.Source,
                    SourceInfo = sourceOverride.SourceInfo
                },
                MetaData = string.IsNullOrEmpty(sourceOverride.MetaData) ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(sourceOverride.MetaData)
            };

            // The identifier is built only when its type is set, so a stored value without a type
            // is dropped from the model.
            if (sourceOverride.ResourceIdentifierType.HasValue)
            {
                overrideModel.ResourceIdentifier = new ResourceIdentifier
                {
                    Type = sourceOverride.ResourceIdentifierType,
                    Value = sourceOverride.ResourceIdentifierValue
                };
            }

            return overrideModel;
        }

        public static Override ToOverride(this OverrideModel overrideModel)
        {
            // Source starts as an empty string, MetaData as an empty JSON object ("{}") and
            // ResourceIdentifierValue as an empty string. The checks below replace each of these
            // only when the model supplies that part.
            Override sourceOverride = new Override()
            {
                DeviceUuid = overrideModel.DeviceUuid,
                UserUuid = overrideModel.UserUuid,
                TenantUuid = overrideModel.TenantUuid,
                ResourceUuid = overrideModel.ResourceUuid,
                ResourceType = overrideModel.ResourceType,
                ActionType = overrideModel.ActionType,
                OverrideType = overrideModel.OverrideType,
                CreatedTime = overrideModel.CreatedTime,
                LastModifiedTime = overrideModel.LastModifiedTime,
                Policy = overrideModel.Policy,
                Status = overrideModel.Status,
                Target = overrideModel.Target,
                Version = overrideModel.Version,
                Source = string.Empty,
                MetaData = JsonConvert.SerializeObject(new Dictionary<string, string>()),
                ResourceIdentifierValue = string.Empty
            };

            if (overrideModel.Source != null)
            {
                sourceOverride.Source = overrideModel.Source.Type;

                // SourceInfo keeps its default when the model's SourceInfo is null, while
                // Source.Type above is copied as it is.
                if (overrideModel.Source.SourceInfo != null)
                {
                    sourceOverride.SourceInfo = overrideModel.Source.SourceInfo;
                }
            }

            if (overrideModel.MetaData != null)
            {
                sourceOverride.MetaData = JsonConvert.SerializeObject(overrideModel.MetaData);
            }

            // Identifier value and type are copied together only when the model has an identifier;
            // otherwise the value stays empty and the type keeps its default.
            if (overrideModel.ResourceIdentifier != null)
            {
                sourceOverride.ResourceIdentifierValue = overrideModel.ResourceIdentifier.Value;
                sourceOverride.ResourceIdentifierType = overrideModel.ResourceIdentifier.Type;
            }

            return sourceOverride;
        }
    }
}
