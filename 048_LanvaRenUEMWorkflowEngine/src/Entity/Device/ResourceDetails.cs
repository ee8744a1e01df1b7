/*
 * Describes one resource assigned to a device, user and tenant, with its type, version, target and
 * override behavior; ResourceType refers to the messaging contracts enum through an alias.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System;
using System.Collections.Generic;
using LanvaRenResourceType = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ResourceType;
namespace LanvaRen.UEM.WorkflowEngine.Entity.Device
{
    public class ResourceDetails
    {
        /// <summary>
        /// Starts as an empty dictionary, so a fresh instance never has a null Metadata.
        /// </summary>
        public IDictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();

        public Guid ResourceUuid { get; set; }

        public Guid DeviceUuid { get; set; }

        public Guid UserUuid { get; set; }

        public Guid TenantUuid { get; set; }

        public LanvaRenResourceType ResourceType { get; set; }

        public string Version { get; set; }

        public string Target { get; set; }

        /// <summary>
        /// Defaults to Feedback, the enum's first member and value 0.
        /// </summary>
        public OverrideBehavior OverrideBehavior { get; set; }
    }
}
