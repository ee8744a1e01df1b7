/*
 * Reads a file into an AssemblyInfo holding its bytes and hash.
 */
using Intel.Ccs.ClientCollector.Utils;

namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface IAssemblyReader
    {
        AssemblyInfo Read(string fileName);
    }
}
