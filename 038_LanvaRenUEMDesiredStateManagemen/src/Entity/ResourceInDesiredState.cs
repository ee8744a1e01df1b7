using System;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The resource in desired state.
    /// </summary>
    public class ResourceInDesiredState
    {
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="resourceUuid">The uuid of resource.</param>
        /// <param name="actionType">The action type of resource.</param>
        public ResourceInDesiredState(Guid resourceUuid, string actionType)
        {
            ResourceUuid = resourceUuid;
            ActionType = actionType;
        }

        /// <summary>
        /// Resource UUid.
        /// </summary>
        public Guid ResourceUuid { get; }

        /// <summary>
        /// Action Type.
        /// </summary>
        public string ActionType { get; }
    }
}
