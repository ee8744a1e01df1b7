/*
 * Registers two AutoMapper maps: one turns a V3 resources metadata response into a
 * ResourcesResponse, the other turns a V3 override response into an OverridesV2Model. Most members
 * copy across by name, while seeded resources and override type pass through value converters and
 * the action type is parsed from text.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using AutoMapper;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping
{
    /// <summary>
    /// The maps take effect only once this profile is added to a MapperConfiguration.
    /// </summary>
    public class ResourcesMetaDataResponseV3ModelMapper : Profile
    {
        public ResourcesMetaDataResponseV3ModelMapper()
        {
            // The SeededResources converter is given the source member of the same name, because
            // no source member is named for it.
            CreateMap<ResourcesMetaDataResponseV3Model, ResourcesResponse>()
                .ForMember(x => x.Resources,
                    x => x.MapFrom(y => y.Resources))
                .ForMember(x => x.Token,
                    x => x.MapFrom(y => y.Token))
                .ForMember(x => x.SeededResources,
                    y => y.ConvertUsing(new SeededResourcesV3ValueConverter()))
                .ForMember(x => x.ResourceActions,
                    x => x.MapFrom(y => y.ResourceActions));

            // Enum.Parse is case-sensitive, so an ActionType string that names no
            // ResourceActionType member throws while mapping. A null string also throws.
            // CreatedTime, UpdatedTime and AuditContext are mapped onto CreatedAt, UpdatedAt and
            // Audit, which have different names.
            CreateMap<ResourceOverrideV2ResponseV3Model, LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverridesV2Model>()
                .ForMember(dest => dest.ResourceType, opt => opt.MapFrom(src => src.ResourceType))
                .ForMember(dest => dest.ResourceIdentifierMetadata, opt => opt.MapFrom(src => src.ResourceIdentifierMetadata))
                .ForMember(dest => dest.ActionType, opt => opt.MapFrom((src, dest) => Enum.Parse(typeof(LanvaRen.UEM.DesiredStateManagement.Entity.Action.ResourceActionType), src.ActionType)))
                .ForMember(dest => dest.OverrideType, opt => opt.ConvertUsing(new OverrideTypeV3ValueConverter(), src => src.OverrideType))
                .ForMember(dest => dest.DeviceUuid, opt => opt.MapFrom(src => src.DeviceUuid))
                .ForMember(dest => dest.CustomerUuid, opt => opt.MapFrom(src => src.CustomerUuid))
                .ForMember(dest => dest.OverrideReason, opt => opt.MapFrom(src => src.OverrideReason))
                .ForMember(dest => dest.OverrideReasonDescription, opt => opt.MapFrom(src => src.OverrideReasonDescription))
                .ForMember(dest => dest.CreatedAt, opt => opt.MapFrom(src => src.CreatedTime))
                .ForMember(dest => dest.UpdatedAt, opt => opt.MapFrom(src => src.UpdatedTime))
                .ForMember(dest => dest.Hash, opt => opt.MapFrom(src => src.Hash))
                .ForMember(dest => dest.OverrideUuid, opt => opt.MapFrom(src => src.OverrideUuid))
                .ForMember(dest => dest.ResourceOrganizationGroupUuid, opt => opt.MapFrom(src => src.ResourceOrganizationGroupUuid))
                .ForMember(dest => dest.ResourceUuid, opt => opt.MapFrom(src => src.ResourceUuid))
                .ForMember(dest => dest.Audit, opt => opt.MapFrom(src => src.AuditContext));
        }
    }
}
