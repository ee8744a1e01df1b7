/*
 * Loads the assembly named in an AssemblyInfo and wraps it; the stored bytes and hash are not used
 * here.
 */
using Intel.Ccs.Client.Wrappers;
using System;
using System.IO;
using System.Reflection;

namespace Intel.Ccs.Client.Utils
{
    internal class AssemblyWrapperProvider : IAssemblyWrapperProvider
    {
        public IAssemblyWrapper CreateAssembly(AssemblyInfo assemblyInfo)
        {
            if (assemblyInfo == null) throw new ArgumentNullException(nameof(assemblyInfo));

            // Assembly.LoadFile requires an absolute path, hence GetFullPath.
            return new AssemblyWrapper(Assembly.LoadFile(Path.GetFullPath(assemblyInfo.FileName)));
        }
    }
}
