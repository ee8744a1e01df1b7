/*
 * Declares migrating workflow-installed resources, and validating that the migration has completed
 * for given resource types; each call reports success as a bool.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.Migration.Workflow
{
    public interface IWorkflowResourceMigrator
    {
        Task<bool> MigrateWorkflowInstalledResourcesAsync(IEnumerable<Resource> workflowInstalledResources);

        Task<bool> ValidateMigrationCompletedAsync(IEnumerable<ResourceType> resourceTypeToMigrate);
    }
}
