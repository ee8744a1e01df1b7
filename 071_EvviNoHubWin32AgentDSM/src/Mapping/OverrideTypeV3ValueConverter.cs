/*
 * Converts the API client's V3 override type to the entity OverrideType as an AutoMapper value
 * converter. It covers the same five members as the V2 converter and adds PERMANENTBLOCK.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using AutoMapper;
using System;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping;

public class OverrideTypeV3ValueConverter : IValueConverter<OverrideTypeV3, OverrideType>
{
    public OverrideType Convert(OverrideTypeV3 sourceMember, ResolutionContext context)
    {
        switch (sourceMember)
        {
            case OverrideTypeV3.UNKNOWN:
                return OverrideType.UNKNOWN;
            case OverrideTypeV3.ONETIME:
                return OverrideType.ONE_TIME;
            case OverrideTypeV3.PERMANENT:
                return OverrideType.PERMANENT;
            case OverrideTypeV3.ONETIMEPERSISTABLE:
                return OverrideType.ONETIME_PERSISTABLE;
            case OverrideTypeV3.RULE:
                return OverrideType.RULE;
            // This case exists only for V3; the entity name takes an underscore, PERMANENT_BLOCK.
            case OverrideTypeV3.PERMANENTBLOCK:
                return OverrideType.PERMANENT_BLOCK;
            // Unlisted values throw ArgumentException rather than map to UNKNOWN.
            default:
                throw new ArgumentException($"Cannot convert {sourceMember} to {nameof(OverrideType)}");
        }
    }
}
