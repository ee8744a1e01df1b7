/*
 * Returns true only if the path exists as a directory or a file, as chosen by isDir, and carries
 * the reparse-point attribute; it returns false if reading the attributes fails.
 */
using System.IO;

namespace EvviNo.Hub.SfdAgent.Common.Utils
{
	public static class FileUtils
	{
		public static bool SymbolicLinkExists(string path, bool isDir)
		{
			bool exists = isDir ? Directory.Exists(path) : File.Exists(path);

			if (exists)
			{
				try
				{
					exists = (File.GetAttributes(path) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
				}
				catch
				{
					exists = false;
				}
			}

			return exists;
		}
	}
}
