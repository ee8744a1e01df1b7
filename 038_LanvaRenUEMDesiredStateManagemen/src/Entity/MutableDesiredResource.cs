using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// A class that represents a resource being mutable.
    /// </summary>
    public class MutableDesiredResource : DesiredResource
    {
        /// <summary>
        /// Setting the UUID of the DesiredResource
        /// </summary>
        /// <param name="uuid">UUID to be set</param>
        /// <returns>this mutable desired resource</returns>
        public MutableDesiredResource SetUuid(Guid uuid)
        {
            Uuid = uuid;
            return this;
        }

        /// <summary>
        /// Setting the identifier of resource.
        /// </summary>
        /// <param name="resourceIdentifier">resource's identifier.</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetResourceIdentifier(string resourceIdentifier)
        {
            ResourceIdentifier = resourceIdentifier;
            return this;
        }

        /// <summary>
        /// Setting the type of resource.
        /// </summary>
        /// <param name="type">resource's type</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetType(ResourceType type)
        {
            Type = type;
            return this;
        }

        /// <summary>
        /// Setting the version of resource.
        /// </summary>
        /// <param name="version">resource's version</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetVersion(string version)
        {
            Version = version;
            return this;
        }

        /// <summary>
        /// Setting the assignment status of resource.
        /// </summary>
        /// <param name="assignmentStatus">AssignmentStatus</param>
        /// <returns></returns>
        public MutableDesiredResource SetAssignmentStatus(AssignmentStatus assignmentStatus)
        {
            AssignmentStatus = assignmentStatus;
            return this;
        }

        /// <summary>
        /// Setting the properties.
        /// </summary>
        /// <param name="properties">properties</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetProperties(IDictionary<string, string> properties)
        {
            Properties = properties;
            return this;
        }

        /// <summary>
        /// Setting the target.
        /// </summary>
        /// <param name="target">target</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetTarget(string target)
        {
            Target = target;
            return this;
        }

        /// <summary>
        /// Setting the policy. 
        /// </summary>
        /// <param name="policy">policy</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetPolicy(ResourcePolicy policy)
        {
            Policy = policy;
            return this;
        }

        /// <summary>
        /// Setting ActionType.
        /// </summary>
        /// <param name="actionType">action_type:</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetActionType(string actionType)
        {
            ActionType = actionType;
            return this;
        }
        
        /// <summary>
        /// Setting resolved source of resource
        /// </summary>
        /// <param name="resolvedSources">resolvedSources</param>
        /// <returns></returns>
        public MutableDesiredResource SetResolvedSources(ActionSource[] resolvedSources)
        {
            this.ActionSources = resolvedSources;
            return this;
        }

        /// <summary>
        /// Setting the ActionExecutionPolicy.
        /// </summary>
        /// <param name="actionExecutionPolicy">Execution policy of resource</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetActionExecutionPolicy(ActionExecutionPolicy actionExecutionPolicy)
        {
            ActionExecutionPolicy = actionExecutionPolicy;
            return this;
        }

        /// <summary>
        /// Setting the ActionExecutionPolicyReason.
        /// </summary>
        /// <param name="actionExecutionPolicyReason">Execution policy reason of resource</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetActionExecutionPolicyReason(ActionExecutionPolicyReason actionExecutionPolicyReason)
        {
            ActionExecutionPolicyReason = actionExecutionPolicyReason;
            return this;
        }

        /// <summary>
        /// Setting the DesiredApplicationParameter.
        /// </summary>
        /// <param name="desiredApplicationParameter">Desired application parameter of application resource</param>
        /// <returns>MutableDesiredResource</returns>
        public MutableDesiredResource SetDesiredApplicationParameter(DesiredApplicationParameter desiredApplicationParameter)
        {
            DesiredApplicationParameter = desiredApplicationParameter;
            return this;
        }
    }
}
