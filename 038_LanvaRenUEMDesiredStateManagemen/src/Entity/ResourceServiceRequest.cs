using System;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The request of desired resource.
    /// </summary>
    public class ResourceServiceRequest
    {
        /// <summary>
        /// Gets and sets the device state.
        /// </summary>
        public DeviceStateEntity DeviceState { get; set; }

        /// <summary>
        /// Gets and sets if the device is in the hub.
        /// </summary>
        public bool IsHub { get; set; }

        /// <summary>
        /// Gets and sets the version of hub.
        /// </summary>
        public Version HubVersion { get; set; }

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
        /// Gets and sets whether the check-in has been initiated from resource drift evaluation service
        /// to update the resource drift
        /// </summary>
        public bool IsFromResourceDriftEvaluationService { get; set; }
    }
}
