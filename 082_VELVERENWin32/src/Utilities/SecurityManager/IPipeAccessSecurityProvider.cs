/*
 * Builds the PipeSecurity access rules for a given process context type.
 */
using System.IO.Pipes;
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace VELVEREN.Win32.Utilities.SecurityManager
{
    public interface IPipeAccessSecurityProvider
    {
        PipeSecurity GetPipeSecurity(ProcessContextEnum securityType);
    }
}
