/*
 * Provides extension methods that translate an incoming assignment type into the service's own
 * deployment mode or profile assignment type, one value at a time, and throw for any value without
 * a counterpart.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    [ExcludeFromCodeCoverage]
    public static class DeploymentModeMapper
    {
        /// <summary>
        /// Seven assignment types map to the deployment mode of the same name; any other value
        /// throws an ArgumentException whose message ends with the value's name.
        /// </summary>
        public static DeploymentMode MapToDsmDeploymentMode(this SupportedResourceAssignmentType assignmentType)
        {
            return assignmentType switch
            {
                SupportedResourceAssignmentType.AUTO => DeploymentMode.AUTO,
                SupportedResourceAssignmentType.COMPLIANCE => DeploymentMode.COMPLIANCE,
                SupportedResourceAssignmentType.CUSTOM => DeploymentMode.CUSTOM,
                SupportedResourceAssignmentType.INTERACTIVE => DeploymentMode.INTERACTIVE,
                SupportedResourceAssignmentType.ON_DEMAND => DeploymentMode.ON_DEMAND,
                SupportedResourceAssignmentType.OPTIONAL => DeploymentMode.OPTIONAL,
                SupportedResourceAssignmentType.ONBOARDING => DeploymentMode.ONBOARDING,
                _ => throw new ArgumentException(string.Concat(@"Unsupported Deployment mode type in DSM for the incoming assignment type ",
                    assignmentType.ToString()))
            };
        }

        /// <summary>
        /// Only five types are accepted here, so ON_DEMAND and ONBOARDING, which
        /// MapToDsmDeploymentMode maps, throw an ArgumentException in this method.
        /// </summary>
        public static ProfileAssignmentType MapToDsmProfileAssignmentType(this SupportedResourceAssignmentType assignmentType)
        {
            return assignmentType switch
            {
                SupportedResourceAssignmentType.AUTO => ProfileAssignmentType.AUTO,
                SupportedResourceAssignmentType.COMPLIANCE => ProfileAssignmentType.COMPLIANCE,
                SupportedResourceAssignmentType.CUSTOM => ProfileAssignmentType.CUSTOM,
                SupportedResourceAssignmentType.INTERACTIVE => ProfileAssignmentType.INTERACTIVE,
                SupportedResourceAssignmentType.OPTIONAL => ProfileAssignmentType.OPTIONAL,
                _ => throw new ArgumentException(string.Concat(@"Unsupported DSM Profile assignment type for the incoming assignment type ",
                    assignmentType.ToString()))
            };
        }
    }
}
