/*
 * Converts version-1 API client models for resource metadata, actions, policies, sources and
 * overrides into the desired-state entity types, as an AutoMapper profile. Mapping a
 * ResourcesMetaDataResponseV1Model pulls in the nested maps declared here for its resources and
 * actions. Enum-typed source fields are turned into their enum member string values through
 * GetEnumMemberValue. Some members and one whole type go through custom value converters instead
 * of a direct copy.
 */
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using AutoMapper;
using VELVEREN.Win32.Utilities.Extensions;

namespace EvviNo.Hub.Win32Agent.DSM.Mapping
{
    public class ResourcesMetaDataResponseV1ModelMapper : Profile
    { 
        public ResourcesMetaDataResponseV1ModelMapper()
        {
            // Resources and ResourceActions are built with the Resource and ResourceAction maps
            // below. SeededResources is produced by SeededResourcesValueConverter rather than
            // copied.
            CreateMap<ResourcesMetaDataResponseV1Model, ResourcesResponse>()
                .ForMember(x => x.Resources, x => x.MapFrom(y => y.Resources))
                .ForMember(x => x.Token, x => x.MapFrom(y => y.Token))
                .ForMember(x => x.SeededResources, y => y.ConvertUsing(new SeededResourcesValueConverter()))
                .ForMember(x => x.ResourceActions, y => y.MapFrom(x => x.Actions));
            

            CreateMap<SubResourceV1, SubResource>()
                .ForMember(x => x.ResourceType, x => x.MapFrom(y => y.Type.GetEnumMemberValue()));

            CreateMap<ResourceMetadataV1Model, Resource>()
                .ForMember(x => x.Type, x => x.MapFrom(y => y.Type.GetEnumMemberValue()))
                .ForMember(x => x.AssignmentStatus, x => x.MapFrom(y => y.AssignmentStatus.GetEnumMemberValue()));

            CreateMap<ResourceActionV1Model, ResourceAction>()
                .ForCtorParam("statusReasonDescription", opt => opt.MapFrom(src => string.Empty))       
                .ForMember(x => x.Type, x => x.MapFrom(y => y.Type.GetEnumMemberValue()))
                .ForMember(x => x.Action, x => x.MapFrom(y => y.Action))
                .ForMember(x => x.ResourceUuid, x => x.MapFrom(y => y.Uuid))
                .ForMember(x => x.Sources, x => x.MapFrom(y => y.Sources));

            // The member names differ between the two models, so Timeout and RetryBackoff would
            // not match TimeOutInSeconds and RetryBackoffRate by name without these explicit maps.
            CreateMap<ResourcePolicyV1, ResourcePolicy>()
                .ForMember(x => x.TimeOutInSeconds, y => y.MapFrom(x => x.Timeout))
                .ForMember(x => x.RetryBackoffRate, y => y.MapFrom(x => x.RetryBackoff));

            // ConvertUsing hands the whole object to ResourceTypeValueConverter, so no
            // member-by-member mapping applies to ResourceType.
            CreateMap<ResourceTypeV1, ResourceType>()
                .ConvertUsing(new ResourceTypeValueConverter());          

            CreateMap<SourceV1, Source>()
                .ForMember(x => x.Type, y => y.MapFrom(x => x.Type))
                .ForMember(x => x.SourceInfo, y => y.MapFrom(x => x.SourceInfo));

            CreateMap<SourceInfoV1, SourceInfo>()
                .ForMember(x => x.Identifier, y => y.MapFrom(x => x.Identifier))
                .ForMember(x => x.Name, y => y.MapFrom(x => x.Name));

            CreateMap<ResourceOverrideResponseV1Model, OverrideModel>()
                .ForMember(x => x.ActionType, x => x.MapFrom(y => y.Action))
                .ForMember(x => x.ResourceType, x => x.MapFrom(y => y.ResourceType.GetEnumMemberValue()))
                .ForMember(x => x.Status, x => x.MapFrom(y => y.Status.GetEnumMemberValue()))
                .ForMember(x => x.OverrideType, y=> y.ConvertUsing(new OverrideTypeValueConverter()))           
                .ForMember(x => x.Source, x => x.MapFrom(y => new Source { Type = y.Source }))
                .AfterMap(PopulateSourceInfo);   
            
        }

        private void PopulateSourceInfo(ResourceOverrideResponseV1Model input, OverrideModel output)
        {
            // When the input has no SourceInfo, output.Source.SourceInfo stays as the freshly
            // created Source left it.
            if (input.SourceInfo != null) 
            {                
                output.Source.SourceInfo = new SourceInfo
                {
                    Identifier = input.SourceInfo.Identifier,
                    Name = input.SourceInfo.Name
                };                
            }
        }       
    }
}
