/*
 * Directory queries: the base directory, existence, and whether a path is a link.
 */
namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface IDirectoryHelper
    {
        string GetCurrentBaseDirectory();
        bool IsSymbolic(string path);
        bool Exists(string path);
    }
}
