/*
 * A resource a device should have; its properties can be set only by this class or subclasses. Two
 * checks read string entries in Properties: whether deployment is paused and whether the
 * deployment mode is onboarding. Resolved sources and the execution policy and its reason are
 * assigned later through the public set methods, and stay unset until those are called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    [ExcludeFromCodeCoverage]
    public class DesiredResource
    {
        public Guid Uuid { get; protected set; }

        public string ResourceIdentifier { get; protected set; }

        public ResourceType Type { get; protected set; }

        public string Version { get; protected set; }

        public AssignmentStatus AssignmentStatus { get; protected set; }

        /// <summary>
        /// Starts empty so the lookups below need no null check, unless a subclass assigns null.
        /// </summary>
        public IDictionary<string, string> Properties { get; protected set; } = new Dictionary<string, string>();

        public string Target { get; protected set; }

        public ResourcePolicy Policy { get; protected set; }

        public string ActionType { get; protected set; }

        public ActionSource[] ActionSources { get; protected set; }
        
        public ActionExecutionPolicy ActionExecutionPolicy { get; protected set; }
        public ActionExecutionPolicyReason ActionExecutionPolicyReason { get; protected set; }

        public DesiredApplicationParameter  DesiredApplicationParameter { get; protected set; }

        public bool IsDeploymentStatusPaused
        {
            get
            {
                // Needs the key present and the value equal to "PAUSED" ignoring case; a missing
                // key gives false, but a present key with a null value throws on Equals.
                if (this.Properties.TryGetValue("deployment_status", out var deploymentStatus)&& deploymentStatus.Equals("PAUSED", StringComparison.InvariantCultureIgnoreCase))
                    return true;
                return false;
            }
        }

        public bool IsOnboardingDeploymentMode()
        {
            // This TryParse overload is case-sensitive and also accepts numeric strings. Example:
            // "ONBOARDING" gives true, "onboarding" gives false, and a missing key gives false.
            if(this.Properties.TryGetValue("deployment_mode",out var deploymentMode))
            {
                if(Enum.TryParse<DeploymentMode>(deploymentMode,out var mode))
                {
                    return mode == DeploymentMode.ONBOARDING;
                }
            }
            return false;
        }

        public void SetResolvedSources(ActionSource[] resolvedSources)
        {
            // Stores the given array reference directly.
            ActionSources = resolvedSources;
        }

        public void SetActionExecutionPolicy(ActionExecutionPolicy actionExecutionPolicy)
        {
            this.ActionExecutionPolicy = actionExecutionPolicy;
        }

        public void SetActionExecutionPolicyReason(ActionExecutionPolicyReason actionExecutionPolicyReason)
        {
            this.ActionExecutionPolicyReason = actionExecutionPolicyReason;
        }
    }

}
