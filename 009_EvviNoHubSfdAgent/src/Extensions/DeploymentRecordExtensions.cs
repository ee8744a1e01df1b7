using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    /// <summary>
    /// Extension methods for retrieving information based on values stored in a deployment record.
    /// </summary>
    public static class DeploymentRecordExtensions
    {
        /// <summary>
        /// Retrieves the referenced dependencies of a deployment, if any, from a deployment record.
        /// </summary>
        /// <param name="deploymentRecord">The deployment record entity.</param>
        /// <returns>The referenced dependencies of a deployment, if any.</returns>
        public static bool GetReferencedDependencies(this IStateRecord deploymentRecord, out IEnumerable<Guid> dependencies)
        {
            dependencies = null;

            if (deploymentRecord == null ||
                !deploymentRecord.GetValue("ReferencedDependencies", out string referencedDependencies))
            {
                return false;
            }

            if (string.IsNullOrEmpty(referencedDependencies))
            {
                dependencies = Array.Empty<Guid>();
                return true;
            }

            dependencies = referencedDependencies.Split('}')
                            .Select(d => d.Trim(new char[] { '{', '}', ' ' }))
                            .Where(dependency => Guid.TryParse(dependency, out Guid id))
                            .Select(dependency => (dependencyId: dependency, id: Guid.Parse(dependency)))
                            .Select(c => c.id);

            return true;
        }

        /// <summary>
        /// Returns true if deploymentRecord is installed with ref count 1.
        /// </summary>
        /// <param name="stateRecord">The deployment record.</param>
        /// <returns>True if installed and ref count is 1, false otherwise.</returns>
        public static bool IsRecordInstalledAndRefCountOne(this IStateRecord stateRecord)
        {
            if (!(stateRecord.GetValue("InstallCount", out uint installCount) &&
                stateRecord.GetValue("IsInstalled", out bool isInstalled)))
            {
                return false;
            }

            if (!isInstalled || InstallCountFlags.GetReferenceCount(installCount) != 1)
            {
                return false;
            }

            return true;
        }
    }
}
