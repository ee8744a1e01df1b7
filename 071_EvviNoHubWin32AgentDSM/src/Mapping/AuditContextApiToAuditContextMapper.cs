/*
 * Registers AutoMapper maps that turn the API client's V2 audit context and actor into the
 * entity-layer AdminActions types, copying Source and Actor explicitly.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using AutoMapper;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping;

public class AuditContextApiToAuditContextMapper : Profile
{
    public AuditContextApiToAuditContextMapper()
    {
        this.CreateMap<AuditContext, LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions.AuditContext>()
            .ForMember(dest => dest.Source, opt => opt.MapFrom(src => src.Source))
            .ForMember(dest => dest.Actor, opt => opt.MapFrom(src => src.Actor));
        // AdminName, ActorType and AdminUuid are ignored, so they keep their default values after
        // mapping; other same-named actor members still map by convention.
        this.CreateMap<Actor, LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions.Actor>()
        .ForMember(dest => dest.AdminName, opt => opt.Ignore())
        .ForMember(dest => dest.ActorType, opt => opt.Ignore())
        .ForMember(dest => dest.AdminUuid, opt => opt.Ignore());
    }
}
