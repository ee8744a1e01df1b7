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
            case OverrideTypeV3.Unknown:
                return OverrideType.Unknown;
            case OverrideTypeV3.Default:
                return OverrideType.Default;
            case OverrideTypeV3.Required:
                return OverrideType.Required;
            case OverrideTypeV3.Forced:
                return OverrideType.Forced;
            case OverrideTypeV3.Optional:
                return OverrideType.Optional;
            case OverrideTypeV3.Denied:
                return OverrideType.Denied;
            default:
                throw new ArgumentException($"Cannot convert {sourceMember} to {nameof(OverrideType)}");
        }
    }
}
