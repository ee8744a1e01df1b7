/*
 * AutoMapper profile that turns the V2 API client's resource metadata, action, override and global
 * override responses into the desired state management entity types. The top-level
 * ResourcesResponse map fills its collections through the element maps declared after it, which
 * AutoMapper finds by source and destination type. Seeded resources, override types and resource
 * types pass through custom value converters instead of member-by-member copying.
 */
using AutoMapper;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using Newtonsoft.Json;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping
{
    public class ResourcesMetaDataResponseV2ModelMapper : Profile
    {
        public ResourcesMetaDataResponseV2ModelMapper()
        {
            // Resources and ResourceActions are mapped item by item with the Resource and
            // ResourceAction maps below, while SeededResources is built by
            // SeededResourcesV2ValueConverter from the source's seeded resources member.
            CreateMap<ResourcesMetaDataResponseV2Model, ResourcesResponse>()
                .ForMember(x => x.Resources, opt => opt.MapFrom(y => y.Resources))
                .ForMember(x => x.Token, opt => opt.MapFrom(y => y.Token))
                .ForMember(x => x.SeededResources, opt =>
                    opt.ConvertUsing<ResourcesMetaDataResponseV2ModelSeededResources>(new SeededResourcesV2ValueConverter()))
                .ForMember(x => x.ResourceActions, opt => opt.MapFrom(x => x.ResourceActions));
                
            // Metadata is stored as a JSON string. A null or empty collection gives string.Empty,
            // which avoids the text "null" or an empty JSON value.
            CreateMap<GlobalOverrideResponseModel, GlobalOverrideEntity>()
                .ForMember(x => x.Metadata,
                    y => y.MapFrom(src => src.Metadata == null || src.Metadata.Count == 0 ? string.Empty : JsonConvert.SerializeObject(src.Metadata)));

            // The destination receives statusReasonDescription through its constructor, and this
            // map always passes an empty string. ActionUuid fills ResourceUuid.
            CreateMap<ResourceActionV2Model, ResourceAction>()
                .ForCtorParam("statusReasonDescription", opt => opt.MapFrom(src => string.Empty))
                .ForMember(x => x.Type, opt => opt.MapFrom(src => src.ResourceType))
                .ForMember(x => x.ResourceUuid, opt => opt.MapFrom(y => y.ActionUuid))
                .ForMember(x => x.Action, opt => opt.MapFrom(y => y.ActionType));

            CreateMap<ResourceMetadataV2Model, Resource>()
                .ForMember(x => x.Uuid, opt => opt.MapFrom(y => y.ResourceUuid))
                .ForMember(x => x.Type, opt => opt.MapFrom(y => y.ResourceType));

            CreateMap<SubResourceV2, SubResource>()
                .ForMember(x => x.ResourceType, opt => opt.MapFrom(y => y.ResourceType));
            
            // OverrideType is produced by OverrideTypeV2ValueConverter. Policy, Source and
            // ResourceIdentifier rely on the nested maps declared below.
            CreateMap<ResourceOverrideResponseV2Model, OverrideModel>()
                .ForMember(x => x.Policy, opt => opt.MapFrom(y => y.ResourcePolicy))
                .ForMember(x => x.ResourceType, y => y.MapFrom(src => src.ResourceType))
                .ForMember(x => x.ActionType, opt => opt.MapFrom(y => y.ActionType))
                .ForMember(x => x.Source, opt => opt.MapFrom(y => y.Source))
                .ForMember(x => x.Status, opt => opt.MapFrom(y => y.OverrideStatus))
                .ForMember(x => x.Version, opt => opt.MapFrom(y => y.Version))
                .ForMember(x => x.Target, opt => opt.MapFrom(y => y.Target))
                .ForMember(x => x.OverrideType, opt => opt.ConvertUsing<OverrideTypeV2>(new OverrideTypeV2ValueConverter()))
                .ForMember(x => x.ResourceIdentifier, y => y.MapFrom(src => src.ResourceIdentifier));

            // Component becomes Type, and the remaining fields are packed into a new SourceInfo.
            // Identifier is stored through ToString.
            CreateMap<SourceV2, Source>()
                .ForMember(x => x.Type, y => y.MapFrom(src => src.Component))
                .ForMember(x => x.SourceInfo, y => y.MapFrom(src =>
                    new SourceInfo()
                    {
                        Identifier = src.Identifier.ToString(),
                        Name = src.Name,
                        Tag = src.Tag,
                    }));
            // These members only differ in name, for example Timeout goes to TimeOutInSeconds and
            // RetryBackoff goes to RetryBackoffRate.
            CreateMap<ResourcePolicyV2, ResourcePolicy>()
                .ForMember(x => x.IsRequired, opt => opt.MapFrom(y => y.IsRequired))
                .ForMember(x => x.IsEVM, opt => opt.MapFrom(y => y.IsEvm))
                .ForMember(x => x.RetryBackoffRate, opt => opt.MapFrom(y => y.RetryBackoff))
                .ForMember(x => x.RetryCount, opt => opt.MapFrom(y => y.RetryCount))
                .ForMember(x => x.TimeOutInSeconds, opt => opt.MapFrom(y => y.Timeout));

            // The whole conversion is handed to ResourceTypeV2ValueConverter, so every
            // ResourceTypeV2-to-ResourceType member above goes through it.
            CreateMap<ResourceTypeV2, ResourceType>().ConvertUsing(new ResourceTypeV2ValueConverter());

            // No members are configured here, so AutoMapper matches properties by name.
            CreateMap<ResourceIdentifierV2, ResourceIdentifier>();
        }
    }
}
