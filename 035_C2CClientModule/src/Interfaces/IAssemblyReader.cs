using C2CClientModule.Utils;

namespace C2CClientModule.Interfaces
{
    internal interface IAssemblyReader
    {
        /// <summary>
        /// Loads the file so its raw bytes can be checked for a signing certificate.
        /// </summary>
        AssemblyInfo Read(string file_name);
    }
}
