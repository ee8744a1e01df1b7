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
            case OverrideTypeV2.Unknown:
                return OverrideType.Unknown;
            case OverrideTypeV2.Default:
                return OverrideType.Default;
            case OverrideTypeV2.Required:
                return OverrideType.Required;
            case OverrideTypeV2.Forced:
                return OverrideType.Forced;
            case OverrideTypeV2.Optional:
                return OverrideType.Optional;
            default:
                throw new ArgumentException($"Cannot convert {sourceMember} to {nameof(OverrideType)}");
        }
    }
}
