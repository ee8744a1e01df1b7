/*
 * Produces an IAssemblyWrapper from an already read AssemblyInfo.
 */
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Utils
{
    internal interface IAssemblyWrapperProvider
    {
        IAssemblyWrapper CreateAssembly(AssemblyInfo assemblyInfo);
    }
}
