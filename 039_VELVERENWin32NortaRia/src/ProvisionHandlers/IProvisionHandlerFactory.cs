/*
 * Contract for resolving the provision handler for a ProvisionProductEnum value.
 */
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.NortaRia.ProvisionHandlers
{
    public interface IProvisionHandlerFactory
    {
        IProvisionHandler CreateObject(ProvisionProductEnum provisionJobEnum);
    }
}
