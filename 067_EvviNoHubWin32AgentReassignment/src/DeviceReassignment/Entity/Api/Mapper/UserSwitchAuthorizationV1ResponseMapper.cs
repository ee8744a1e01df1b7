/*
 * Registers an AutoMapper profile that turns the V1 user switch authorization response into
 * UserSwitchAuthorizationResponse, matching properties by name.
 */
using AutoMapper;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.Mapper
{
    public class UserSwitchAuthorizationV1ResponseMapper : Profile
    {
        public UserSwitchAuthorizationV1ResponseMapper()
        {
            CreateMap<UserSwitchAuthorizationV1ResponseModel, UserSwitchAuthorizationResponse>();
        }
    }
}
