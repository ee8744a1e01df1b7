/*
 * Delegates to System.IO.Path; SecurityValidator joins the base directory with the DLL name and
 * later takes the directory back out.
 */
using System.IO;

namespace Intel.Ccs.ClientCollector.Wrappers
{
    internal class PathWrapper : IPathWrapper
    {
        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }
    }
}
