/*
 * Maps a file name to an AssemblyInfo that describes the assembly.
 */
namespace Intel.Ccs.Client.Utils
{
    internal interface IAssemblyReader
    {
        AssemblyInfo Read(string fileName);
    }
}
