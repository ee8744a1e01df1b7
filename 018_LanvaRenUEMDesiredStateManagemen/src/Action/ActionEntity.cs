/*
 * Describes one action on a resource: which resource and of what type, the action name, its
 * sources, its policy, string properties and a target.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action
{
    [ExcludeFromCodeCoverage]
    public class ActionEntity
    {
        public Guid ResourceUuid { get; set; }
        public ResourceType Type { get; set; }
        public string Action { get; set; }
        /// <summary>
        /// Sources and Properties start as empty collections, so new instances can be filled
        /// without a null check unless a caller sets them to null.
        /// </summary>
        public List<Source> Sources { get; set; } = new List<Source>();
        public ResourcePolicy Policy { get; set; }
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public string Target { get; set; }
    }
}
