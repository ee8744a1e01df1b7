using System;
using System.IO;
using System.Reflection;

namespace Intel.Ccs.Client.Utils
{
    /// <summary>
    /// Accepts only files that are managed assemblies; native libraries beside the modules are skipped.
    /// </summary>
    internal class AssemblyValidator : IAssemblyValidator
    {
        public bool IsValid(AssemblyInfo assemblyInfo)
        {
            if (assemblyInfo == null)
            {
                throw new ArgumentNullException(nameof(assemblyInfo));
            }

            try
            {
                AssemblyName.GetAssemblyName(assemblyInfo.FileName);
                return true;
            }
            catch (BadImageFormatException)
            {
                return false;
            }
            catch (FileLoadException)
            {
                return false;
            }
        }
    }
}
