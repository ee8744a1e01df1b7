/*
 * Creates directory symbolic links, reads a link's target, and checks whether a path exists.
 */
namespace VELVEREN.Win32.Utilities.SymbolicLink
{
    public interface ISymbolicLink
    {
        void CreateDirectoryLink(string linkPath, string targetPath);
        string GetTarget(string path);
        bool Exists(string path);
    }
}
