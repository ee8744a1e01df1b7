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
            case OverrideTypeV1.Default:
                return OverrideType.Default;
            case OverrideTypeV1.Required:
                return OverrideType.Required;
            case OverrideTypeV1.Forced:
                return OverrideType.Forced;
            default:
                throw new ArgumentException($"Cannot convert {sourceMember} to {nameof(OverrideType)}");
        }
    }
}
