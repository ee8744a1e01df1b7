/*
 * Declares a factory contract whose Create call returns an IEntitlementSynchronizer.
 */
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory
{
    public interface IEntitlementSynchronizerFactory
    {
        IEntitlementSynchronizer Create();
    }
}
