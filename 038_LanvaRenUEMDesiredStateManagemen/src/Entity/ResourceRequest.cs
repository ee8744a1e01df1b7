using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The request of desired resource.
    /// </summary>
    public class ResourceRequest
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public ResourceRequest(DeviceStateEntity deviceState,
            IReadOnlyCollection<ResourceType> resourceTypes,
            string overrideActionTarget = null,
            bool includeRemoveActionInResponse = false,
            bool isOfflineCheckIn = false,
            bool isSimulatedCheckin = false)
        {
            DeviceState = deviceState;
            ResourceTypes = resourceTypes;
            OverrideActionTarget = overrideActionTarget;
            IsOfflineCheckIn = isOfflineCheckIn;
            IncludeRemoveActionInResponse = includeRemoveActionInResponse;
            IsSimulatedCheckIn = isSimulatedCheckin;
        }

        /// <summary>
        /// empty ctor
        /// </summary>
	    public ResourceRequest() { }

        /// <summary>
        /// Gets and sets the device state.
        /// </summary>
        public DeviceStateEntity DeviceState { get; set; }

        /// <summary>
        /// It has the action target which needs to be overridden, currently with Update OS
        /// </summary>
        public string OverrideActionTarget { get; set; }

        /// <summary>
        /// Gets and sets if the device is in offline checkin.
        /// </summary>
        public bool IsOfflineCheckIn { get; set; }

        /// <summary>
        /// Gets and sets if the remove action would be included in the response.
        /// </summary>
        public bool IncludeRemoveActionInResponse { get; set; }

        /// <summary>
        /// Gets and sets the list of resource types requested.
        /// </summary>
        public IReadOnlyCollection<ResourceType> ResourceTypes { get; set; }

        /// <summary>
        /// Gets and sets if the request is from simulated checkin.
        /// </summary>
        public bool IsSimulatedCheckIn { get; set; }

        /// <summary>
        /// Gets and sets if the device is in non device checkin.
        /// </summary>
        public bool IsNonDeviceCheckIn { get; set; }
    }
}
