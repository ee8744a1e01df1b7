/*
 * Registers an AutoMapper profile that turns the V1 checkout wire response into
 * DeviceCheckoutResponse, whose property names are the same.
 */
using AutoMapper;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.Mapper
{
    public class DeviceUserCheckoutV1ResponseMapper : Profile
    {
        public DeviceUserCheckoutV1ResponseMapper()
        {
            CreateMap<DeviceUserCheckoutV1ResponseModel, DeviceCheckoutResponse>();
        }
    }
}
