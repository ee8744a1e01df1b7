/*
 * Maps global override entities to GlobalOverrideDataType objects. Identifiers, metadata and
 * source are copied as they are, while action, device and resource types are stored through (int)
 * casts as numeric values rather than names. The list overload maps each entity in order with the
 * single-item method and returns a materialized list.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    public static class GlobalOverrideMapperExtensions
    {
        public static List<GlobalOverrideDataType> ToGlobalOverrideDataTypes(this IEnumerable<GlobalOverrideEntity> globalOverrideEntities)
        {
            return globalOverrideEntities.Select(x => x.ToGlobalOverrideDataType()).ToList();
        }

        public static GlobalOverrideDataType ToGlobalOverrideDataType(this GlobalOverrideEntity globalOverrideEntity)
        {
            return new GlobalOverrideDataType()
            {
                ActionType = (int)globalOverrideEntity.ActionType,
                DeviceType = (int)globalOverrideEntity.DeviceType,
                GlobalOverrideUuid = globalOverrideEntity.GlobalOverrideUuid,
                Metadata = globalOverrideEntity.Metadata,
                ResourceType = (int)globalOverrideEntity.ResourceType,
                ResourceUuid = globalOverrideEntity.ResourceUuid,
                Source = globalOverrideEntity.Source,
                TenantUuid = globalOverrideEntity.TenantUuid
            };
        }
    }
}
