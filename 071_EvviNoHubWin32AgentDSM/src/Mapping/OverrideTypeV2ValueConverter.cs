/*
 * Converts the API client's V2 override type to the entity OverrideType for use as an AutoMapper
 * value converter. Each listed member maps one-to-one, with ONETIME becoming ONE_TIME and
 * ONETIMEPERSISTABLE becoming ONETIME_PERSISTABLE.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using AutoMapper;
using System;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping;

public class OverrideTypeV2ValueConverter : IValueConverter<OverrideTypeV2, OverrideType>
{
    public OverrideType Convert(OverrideTypeV2 sourceMember, ResolutionContext context)
    {
        switch (sourceMember)
        {
            case OverrideTypeV2.UNKNOWN:
                return OverrideType.UNKNOWN;
            case OverrideTypeV2.ONETIME:
                return OverrideType.ONE_TIME;
            case OverrideTypeV2.PERMANENT:
                return OverrideType.PERMANENT;
            case OverrideTypeV2.ONETIMEPERSISTABLE:
                return OverrideType.ONETIME_PERSISTABLE;
            case OverrideTypeV2.RULE:
                return OverrideType.RULE;
            // Any other value, such as an integer cast to the enum with no matching member, throws
            // ArgumentException out of the mapping call instead of falling back to UNKNOWN.
            default:
                throw new ArgumentException($"Cannot convert {sourceMember} to {nameof(OverrideType)}");
        }
    }
}
