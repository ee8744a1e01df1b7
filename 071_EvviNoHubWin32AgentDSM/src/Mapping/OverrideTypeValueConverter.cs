/*
 * Converts the API client's V1 override type to the entity OverrideType as an AutoMapper value
 * converter. It accepts only ONETIME, PERMANENT and ONETIMEPERSISTABLE.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using AutoMapper;
using System;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping;

public class OverrideTypeValueConverter : IValueConverter<OverrideTypeV1, OverrideType>
{
    public OverrideType Convert(OverrideTypeV1 sourceMember, ResolutionContext context)
    {
        switch (sourceMember)
        {
            case OverrideTypeV1.ONETIME:
                return OverrideType.ONE_TIME;
            case OverrideTypeV1.PERMANENT:
                return OverrideType.PERMANENT;
            case OverrideTypeV1.ONETIMEPERSISTABLE:
                return OverrideType.ONETIME_PERSISTABLE;
            // Any other V1 value throws ArgumentException, which surfaces from the mapping call.
            default:
                throw new ArgumentException($"Cannot convert {sourceMember} to {nameof(OverrideType)}");
        }
    }
}
