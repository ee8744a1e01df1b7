/*
 * Chooses the entitlement filter for a resource type. WORKFLOWS gets the workflow filter, and
 * every other value, including unrecognised ones, gets the pass-through filter. Each request
 * invokes the injected delegate, so whether callers share an instance depends on what the
 * delegates return.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class EntitledResourceFilterFactory : IEntitledResourceFilterFactory
    {
        private readonly Func<EntitledWorkflowsFilter> entitledWorkflowsFilter;

        private readonly Func<EntitledDefaultResourceFilter> entitledDefaultResourceFilter;

        public EntitledResourceFilterFactory(Func<EntitledWorkflowsFilter> entitledWorkflowsFilter, 
            Func<EntitledDefaultResourceFilter> entitledDefaultResourceFilter)
        {
            this.entitledWorkflowsFilter = entitledWorkflowsFilter;
            this.entitledDefaultResourceFilter = entitledDefaultResourceFilter;
        }

        public IEntitledResourceFilter GetInstance(ResourceType resourceType)
        {
            if (resourceType == ResourceType.WORKFLOWS)
            {
                return entitledWorkflowsFilter();
            }

            return entitledDefaultResourceFilter();
        }
    }
}
