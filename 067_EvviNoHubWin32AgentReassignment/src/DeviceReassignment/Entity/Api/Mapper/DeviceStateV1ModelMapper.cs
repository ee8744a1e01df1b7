/*
 * Registers an AutoMapper profile that copies the device state entity and the segment entity into
 * their V1 wire models, matching properties by name.
 */
using AutoMapper;
using EvviNo.Hub.DeviceState;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.Mapper
{
    public class DeviceStateV1ModelMapper : Profile
    {
        public DeviceStateV1ModelMapper()
        {
            CreateMap<DeviceStateEntity, DeviceStateV1Model>();
            CreateMap<DeviceSegmentEntity, DeviceSegmentV1Model>();
        }
    }
}
