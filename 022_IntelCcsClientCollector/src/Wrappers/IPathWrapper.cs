/*
 * Abstracts path joining and directory extraction, which are used to locate the DLL.
 */
namespace Intel.Ccs.ClientCollector.Wrappers
{
    internal interface IPathWrapper
    {
        string GetDirectoryName(string path);
        string Combine(string path1, string path2);
    }
}
