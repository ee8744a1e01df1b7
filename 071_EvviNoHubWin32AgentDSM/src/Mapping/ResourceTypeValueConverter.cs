/*
 * Two AutoMapper type converters turn API resource-type enum values, V1 and V2, into the entity
 * ResourceType by taking each value's string from GetEnumMemberValue and parsing it by name,
 * ignoring case.
 */
using System;
using AutoMapper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using Newtonsoft.Json;
using VELVEREN.Win32.Utilities.Extensions;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping
{
    internal class ResourceTypeValueConverter : ITypeConverter<ResourceTypeV1, ResourceType>
    {
        public ResourceType Convert(ResourceTypeV1 source, ResourceType destination, ResolutionContext context)
        {
            var sourceEnumValue = source.GetEnumMemberValue();
            // If the string matches no ResourceType name, TryParse leaves the out value at
            // default(ResourceType), the member whose value is 0; that value is returned after an
            // information-level log instead of an exception.
            if (!Enum.TryParse(sourceEnumValue, true, out ResourceType desiredResourceType))
            {
                Log.Logger.LogInformation("Api ResourceType \"{sourceEnumValue}\" doesn't have a right mapping to entity ResourceType.", sourceEnumValue);
            }

            return desiredResourceType;
        }
    }

    internal class ResourceTypeV2ValueConverter : ITypeConverter<LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourceTypeV2, ResourceType>
    {
        public ResourceType Convert(LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2.ResourceTypeV2 source, ResourceType destination, ResolutionContext context)
        {
            // The steps match the V1 converter above; only the source enum type differs.
            var sourceEnumValue = source.GetEnumMemberValue();
            if (!Enum.TryParse(sourceEnumValue, true, out ResourceType desiredResourceType))
            {
                Log.Logger.LogInformation("Api ResourceTypeV2 \"{sourceEnumValue}\" doesn't have a right mapping to entity ResourceType.", sourceEnumValue);
            }

            return desiredResourceType;
        }
    }
}
