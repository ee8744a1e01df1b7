/*
 * Declares workflow migration of installed resources taken from a resources response. It also
 * queries which resource types the migration needs and returns its status flags.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DSM.Entities;

namespace EvviNo.Hub.Win32Agent.DSM.Migration.Workflow
{
    public interface IWorkflowMigrator
    {
        Task DoWorkflowInstalledResourceMigrationAsync(ResourcesResponse resourcesResponse);

        IList<ResourceType> GetResourcesRequiredForWorkflowMigration();

        ResourceMigrationStatus GetWfMigrationStatusFlags();
    }
}
