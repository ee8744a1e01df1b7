/*
 * Extracts every entry of a zip archive into a destination folder, with a chosen policy for files
 * that already exist. The public method checks its arguments and passes each entry in turn to the
 * private helper. The helper resolves the entry's full path, rejects any path that would land
 * outside the destination, creates folders as needed, and then writes or skips the file according
 * to the overwrite mode.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    /// <summary>
    /// Extension methods for extracting zip files.
    /// </summary>
    public static class ZipFileExtensions
    {
        /// <summary>
        /// Extracts the contents of a ZipArchive to the specified directory on the file system,
        /// optionally overwritting existing files.
        /// </summary>
        /// <param name="source">The ZipArchive to extract files from.</param>
        /// <param name="destinationDirectoryName">The directory to extract to.</param>
        /// <param name="overwriteMode">Specifies overwrite behavior for existing files.</param>
        public static void ExtractToDirectory(this ZipArchive source, string destinationDirectoryName, OverwriteMode overwriteMode)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destinationDirectoryName == null)
            {
                throw new ArgumentNullException(nameof(destinationDirectoryName));
            }

            // Entries are extracted one at a time, so if one entry throws, the files from earlier
            // entries stay on disk.
            foreach (ZipArchiveEntry entry in source.Entries)
            {
                entry.ExtractEntry(destinationDirectoryName, overwriteMode);
            }
        }

        private static void ExtractEntry(this ZipArchiveEntry source, string destinationDirectoryName, OverwriteMode overwriteMode)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destinationDirectoryName == null)
            {
                throw new ArgumentNullException(nameof(destinationDirectoryName));
            }

            // CreateDirectory returns the existing or new folder. Its FullName is an absolute
            // path, so the prefix check below compares like with like.
            destinationDirectoryName = Directory.CreateDirectory(destinationDirectoryName).FullName;

            // The trailing separator stops a sibling folder such as "C:\out2" from passing the
            // prefix check for "C:\out".
            if (!destinationDirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                destinationDirectoryName = $"{destinationDirectoryName}{Path.DirectorySeparatorChar}";
            }

            // GetFullPath collapses ".." segments. An entry named "../x.txt" therefore resolves
            // outside the destination and is rejected by the next check.
            string fileDestinationPath = Path.GetFullPath(Path.Combine(destinationDirectoryName, source.FullName));

            if (!fileDestinationPath.StartsWith(destinationDirectoryName, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("ZipArchiveEntry: ExtractingResultsInOutside");
            }

            // An empty file name means the entry name ends in a separator, so it is a folder
            // entry. Such an entry must carry no data.
            if (Path.GetFileName(fileDestinationPath).Length == 0)
            {
                if (source.Length != 0)
                {
                    throw new IOException("ZipArchiveEntry: DirectoryNameWithData");
                }

                Directory.CreateDirectory(fileDestinationPath);
            }
            else
            {
                // The file's parent folders are created first, so the folder exists before any
                // write.
                Directory.CreateDirectory(Path.GetDirectoryName(fileDestinationPath));

                switch (overwriteMode)
                {
                    // With Never, an existing file is left untouched and the entry is skipped.
                    case OverwriteMode.Never:
                        if (!File.Exists(fileDestinationPath))
                        {
                            source.ExtractToFile(fileDestinationPath);
                        }

                        break;
                    case OverwriteMode.Always:
                        source.ExtractToFile(fileDestinationPath, true);
                        break;
                    // With Newer, the file is written only when it is missing or the entry's
                    // timestamp is later than the file's last write time.
                    case OverwriteMode.Newer:
                        if (!File.Exists(fileDestinationPath) || File.GetLastWriteTime(fileDestinationPath) < source.LastWriteTime)
                        {
                            source.ExtractToFile(fileDestinationPath, true);
                        }

                        break;
                }
            }
        }
    }
}
