/*
 * Wraps System.IO, System.IO.Compression, file version info and ACL calls behind
 * IFileSystemWrapper, so callers reach files, folders, archives and permissions through one
 * injectable object. Most members pass straight through to the framework and let its exceptions
 * reach the caller. The errorIfNotFound overloads skip missing targets, while DeleteFiles,
 * EmptyDirectory and UnZipFile log failures instead of throwing. CopyDirectory recurses through
 * the private CopyAll, UnZipFile goes through GetFileInfo and Unzip, and the extension lookup goes
 * through GetFiles. Only the two WOW64 methods use dllImports; the logger serves the
 * error-swallowing methods and GetFileHash.
 */
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Wrapper.Implementation
{
    /// <summary>
    /// Wrapper for file system system operations
    /// </summary>
    public class FileSystemWrapper : IFileSystemWrapper
    {
        /// <summary>
        /// Wrapper for native system operations
        /// </summary>
        private readonly IDllImports dllImports;

        /// <summary>
        /// Logger object to log console and file.
        /// </summary>
        private readonly ILogger<FileSystemWrapper> logger;

        /// <summary>
        /// Class constructor without a native methods wrapper
        /// </summary>
        public FileSystemWrapper() : this(null, Log.CreateLogger<FileSystemWrapper>())
        {
        }

        /// <summary>
        /// Class constructor which accepts IDllImports object
        /// </summary>
        /// <param name="dllImports"><see cref="IDllImports"/>The interface that define Native methods used by wrapper</param>
        public FileSystemWrapper(IDllImports dllImports) : this(dllImports, Log.CreateLogger<FileSystemWrapper>())
        {
        }

        /// <summary>
        /// Class constructor which accepts IDllImports object
        /// </summary>
        /// <param name="dllImports"><see cref="IDllImports"/>The interface that define Native methods used by wrapper</param>
        /// <param name="logger">logger Object</param>
        public FileSystemWrapper(IDllImports dllImports, ILogger<FileSystemWrapper> logger)
        {
            // The parameterless constructor passes null here, so an object built that way must not
            // call the WOW64 methods, which call through this field. The one-argument constructors
            // take their logger from Log.CreateLogger.
            this.dllImports = dllImports;
            this.logger = logger;
        }

        /// <summary>
        /// Create a file in the specified path
        /// </summary>
        /// <param name="path">Absolute path of the file to be created</param>
        public FileStream CreateFile(string path)
        {
            // File.Create empties an existing file and returns an open stream that the caller must
            // dispose; until then, other attempts to open the file are refused.
            return File.Create(path);
        }

        /// <summary>
        /// Check whether file exists at the specified path
        /// </summary>
        /// <param name="directoryPath">The directory path to check whether file exists</param>
        /// <param name="fileName">The file name to check for</param>
        /// <returns></returns>
        public bool IsFileExists(string directoryPath, string fileName)
        {
            // Path.Combine drops directoryPath when fileName is rooted, so ("C:\a", "D:\b.txt")
            // checks D:\b.txt.
            return IsFileExists(Path.Combine(directoryPath, fileName));
        }

        /// <summary>
        /// Check file exist at the specified path
        /// </summary>
        /// <param name="filePath">file path</param>
        public bool IsFileExists(string filePath)
        {
            // File.Exists returns false instead of throwing for null, empty, invalid or
            // inaccessible paths, and also for a directory.
            return File.Exists(filePath);
        }

        /// <summary>
        /// Gets the fileInfo of the file with the extension specified
        /// </summary>
        /// <param name="directoryPath">The directory path where the search is done to check the file exists</param>
        /// <param name="extension">File Extension</param>
        /// <returns>File info of the first file with the specified extension or null if file with given extension is not exists</returns>
        public FileInfo GetFileWithExtensionExistsInDirectory(string directoryPath, string extension)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
            // Only top-level files are searched. The comparison ignores case but needs the leading
            // dot: ".msi" matches "Setup.MSI", while "msi" matches nothing. The first match in
            // GetFiles order is returned, or null; a missing directory throws
            // DirectoryNotFoundException.
            return GetFiles(directoryInfo).FirstOrDefault(fileInfo => fileInfo.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets size of the file in bytes
        /// </summary>
        /// <param name="filePath">Absolute path of the file</param>
        /// <returns>
        /// returns file size in bytes
        /// </returns>
        public long GetLength(string filePath)
        {
            // FileInfo.Length throws FileNotFoundException when the file is missing, and also for
            // a directory path.
            return GetFileInfo(filePath).Length;
        }

        /// <summary>
        /// Delete the file present in the above specified directory.
        /// </summary>
        /// <param name="directoryPath">Directory Path where the file is present</param>
        /// <param name="fileName">File name</param>
        public void DeleteFile(string directoryPath, string fileName)
        {
            // File.Delete does not throw when the file is absent, but does throw when the
            // directory is missing.
            File.Delete(Path.Combine(directoryPath, fileName));
        }

        /// <summary>
        /// Delete the file present in the above specified directory.
        /// </summary>
        /// <param name="directoryPath">Directory Path where the file is present</param>
        /// <param name="fileName">File name</param>
        /// <param name="errorIfNotFound">ErrorIfNotFound</param>
        public void DeleteFile(string directoryPath, string fileName, bool errorIfNotFound)
        {
            // The same rooted-path rule of Path.Combine applies before handing off to the
            // two-argument overload.
            var filePath = Path.Combine(directoryPath, fileName);
            DeleteFile(filePath, errorIfNotFound);
        }

        /// <summary>
        /// Delete the file present in the above specified directory.
        /// </summary>
        /// <param name="filePath">Absolute path of the file to be deleted</param>
        public void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        /// <summary>
        /// Delete the file present in the above specified directory.
        /// </summary>
        /// <param name="filePath">Absolute path of the file to be deleted</param>
        /// <param name="errorIfNotFound">ErrorIfNotFound</param>
        public void DeleteFile(string filePath, bool errorIfNotFound)
        {
            // With errorIfNotFound false, a missing file is skipped. With true, File.Delete runs
            // anyway; since it is silent for a missing file, only errors such as a missing
            // directory or a locked or read-only file surface.
            if (errorIfNotFound || File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Delete the files.
        /// </summary>
        /// <param name="files"></param>
        public void DeleteFiles(IEnumerable<string> files)
        {
            // Each path goes through DeleteFile with errorIfNotFound false, so missing files are
            // skipped. Any exception is logged for that file and the loop moves on, so one failure
            // does not stop the rest; a null sequence throws before the loop.
            foreach (var file in files)
            {
                try
                {
                    DeleteFile(file, false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to delete file: {file}", file);
                }
            }
        }

        /// <summary>
        /// Copy a file to the specified path
        /// </summary>
        /// <param name="sourceFile">Source file with absolute path to be copied</param>
        /// <param name="destinationFile">Destination file with absolute path</param>
        /// <param name="overwrite">File replace after copying if file already exists</param>
        public void CopyFile(string sourceFile, string destinationFile, bool overwrite)
        {
            // With overwrite false, an existing destination raises IOException; with true it is
            // replaced, unless it is read-only.
            File.Copy(sourceFile, destinationFile, overwrite);
        }

        /// <summary>
        /// Copy a to destination
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="destinationFile">Destination file name</param>
        /// <param name="overwrite">
        /// To overwrite an existing file, true; otherwise, false.
        /// If no file with the same name exists in the specific directory, true has no effect and the file is copied.
        /// </param>
        public void CopyTo(FileInfo fileInfo, string destinationFile, bool overwrite = false)
        {
            // Same overwrite rule as CopyFile; fileInfo must point at an existing file.
            fileInfo.CopyTo(destinationFile, overwrite);
        }

        /// <summary>
        /// Writes text to a file
        /// </summary>
        /// <param name="directoryPath">Directory Path where the file should be created</param>
        /// <param name="fileName">File name</param>
        /// <param name="content">Content to be written to the file</param>
        public void WriteAllText(string directoryPath, string fileName, string content)
        {
            WriteAllText(Path.Combine(directoryPath, fileName), content);
        }

        /// <summary>
        /// Writes text to a file
        /// </summary>
        /// <param name="filePath">Absolute file path</param>
        /// <param name="content">Content to be written to the file</param>
        public void WriteAllText(string filePath, string content)
        {
            // Replaces any existing content, or creates the file; the directory must already
            // exist.
            File.WriteAllText(filePath, content);
        }

        /// <summary>
        /// Writes bytes to a file
        /// </summary>
        /// <param name="filePath">Absolute file path</param>
        /// <param name="bytes">Bytes to be written to the file</param>
        public void WriteAllBytes(string filePath, byte[] bytes)
        {
            // Replaces any existing content in the same way as WriteAllText.
            File.WriteAllBytes(filePath, bytes);
        }

        /// <summary>
        /// read text from a file
        /// </summary>
        /// <param name="filePath">Absolute file path</param>
        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        /// <summary>
        /// read bytes from a file
        /// </summary>
        /// <param name="filePath">Absolute file path</param>
        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        /// <summary>
        /// read all lines from a file
        /// </summary>
        /// <param name="filePath">Absolute file path</param>
        public string[] ReadAllLines(string filePath)
        {
            return File.ReadAllLines(filePath);
        }

        /// <summary>
        /// Moves a specified file to a new location, providing the option to specify a new file name.
        /// </summary>
        /// <param name="sourceFileName">Source Absolute file path</param>
        /// <param name="destFileName">Destination Absolute file path</param>
        public void FileMove(string sourceFileName, string destFileName)
        {
            // Throws IOException when destFileName already exists; this method has no overwrite
            // option.
            File.Move(sourceFileName, destFileName);
        }

        /// <summary>
        /// Returns a random folder or file name.
        /// </summary>
        /// <returns>A random folder or file name.</returns>
        public string GetRandomFileName()
        {
            // Only builds a name; nothing is created on disk.
            return Path.GetRandomFileName();
        }

        /// <summary>
        /// Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="path">The paths to retrieve the directory information from.</param>
        /// <returns>
        /// Directory information for path, or null if path denotes a root directory or is
        /// null. Returns System.string.Empty if path does not contain directory information.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">
        /// Path contains invalid characters, is empty, or contains only white spaces.
        /// 
        /// -or-
        /// 
        /// Path contains a UNC path that is not in the form: \\server\share.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">Path is null.</exception>
        /// <exception cref="T:System.IO.PathTooLongException"> path parameter exceeds the system-defined maximum length.
        /// For example, for platform-based desktop applications, the path string (
        /// System.arg0 path) must not exceed 259 characters.</exception>
        /// <exception cref="T:System.NotSupportedException">Path contains a colon (":") that is not part of a volume identifier (e.g.,
        /// "c:").</exception>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Returns the parent of the specified directory.
        /// </summary>
        /// <param name="path">The paths to retrieve the parent directory information from.</param>
        /// <returns>
        /// Returns the parent of the specified directory.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">
        /// Path contains invalid characters, is empty, or contains only white spaces.
        /// 
        /// -or-
        /// 
        /// Path contains a UNC path that is not in the form: \\server\share.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">Path is null.</exception>
        /// <exception cref="T:System.IO.PathTooLongException"> path parameter exceeds the system-defined maximum length.
        /// For example, for platform-based desktop applications, the path string (
        /// System.arg0 path) must not exceed 259 characters.</exception>
        /// <exception cref="T:System.NotSupportedException">Path contains a colon (":") that is not part of a volume identifier (e.g.,
        /// "c:").</exception>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
        public DirectoryInfo GetDirectoryParent(string path)
        {
            // Same call as GetParent; returns null for a root such as C:\.
            return Directory.GetParent(path);
        }

        /// <summary>
        /// Returns the root portion of the specified path.
        /// </summary>
        /// <param name="path">The paths to retrieve the root path information from.</param>
        /// <returns>
        /// Root of path, or null if path is null, or an empty string if path does not contain
        /// root directory information.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">
        /// Path contains invalid characters, is empty, or contains only white spaces.
        /// 
        /// -or-
        /// 
        /// Path contains a UNC path that is not in the form: \\server\share.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">Path is null.</exception>
        /// <exception cref="T:System.IO.PathTooLongException"> path parameter exceeds the system-defined maximum length.
        /// For example, for platform-based desktop applications, the path string (
        /// System.arg0 path) must not exceed 259 characters.</exception>
        /// <exception cref="T:System.NotSupportedException">Path contains a colon (":") that is not part of a volume identifier (e.g.,
        /// "c:").</exception>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
        public string GetPathRoot(string path)
        {
            return Path.GetPathRoot(path);
        }

        /// <summary>
        /// Sets the specified file attributes of the file on the specified path.
        /// </summary>
        /// <param name="path">The path of the folder or file to be modified.</param>
        /// <param name="fileAttributes">The attributes to set.</param>
        /// <exception cref="T:System.NotSupportedException">Platform Not Supported.</exception>
        /// <exception cref="T:System.ArgumentException">Invalid attributes.</exception>
        /// <exception cref="T:System.ArgumentNullException">path is null.</exception>
        /// <exception cref="T:System.Security.SecurityException">
        /// If the caller does not have permissions to evaluate the physical disk or to read
        /// and write this file.
        /// </exception>
        public void SetAttributes(string path, FileAttributes fileAttributes)
        {
            // Replaces the whole attribute set rather than adding to it. To clear only ReadOnly,
            // read the set with GetAttributes, change that flag and write it back.
            File.SetAttributes(path, fileAttributes);
        }

        /// <summary>
        /// Returns the file system attributes of the file on the specified path.
        /// </summary>
        /// <param name="path">The path of the folder or file on which attributed is fetched.</param>
        /// <exception cref="T:System.ArgumentException">Path is empty.</exception>
        /// <exception cref="T:System.IO.FileNotFoundException">Path does not exist.</exception>
        public FileAttributes GetAttributes(string path)
        {
            // Works for directories too, which report Directory among the flags.
            return File.GetAttributes(path);
        }

        /// <summary>
        /// Checks whether Path exists.
        /// </summary>
        /// <param name="path">The path of the folder or file.</param>
        /// <returns>True if exixts otherwise false.</returns>
        public bool IsDirectoryExists(string path)
        {
            // Returns false for files and for inaccessible or invalid paths instead of throwing.
            return Directory.Exists(path);
        }

        /// <summary>
        /// Deletes a directory (recursive = false).
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        /// <exception cref="T:System.ArgumentNullException">Path is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="T:System.ArgumentException">Path is an empty string (""), contains only white space, or contains one or more
        /// invalid characters. -or-Path refers to a non-file device, such as "con:", "com1:",
        /// "lpt1:", etc. in an NTFS environment.</exception>
        /// <exception cref="T:System.NotSupportedException">Path refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in a non-NTFS
        /// environment.</exception>
        /// <exception cref="T:System.IO.FileNotFoundException">The directory specified by path could not be found.</exception>
        /// <exception cref="T:System.IO.IOException">The directory specified by path is not empty. -or- The directory is the application's
        /// current working directory. -or- The directory specified by path is read-only.
        /// -or- There is an open handle on the directory, and the operating system is Windows
        /// XP or earlier. This open handle can result from enumerating directories and
        /// files. For more information, see How to: Enumerate Directories and Files.</exception>
        public void DeleteDirectory(string path)
        {
            // Non-recursive, so any content in the directory makes this throw IOException.
            Directory.Delete(path, false);
        }

        /// <summary>
        /// Deletes a directory.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        /// <param name="recursive">True to remove directories, subdirectories, and files in path; otherwise, false.</param>
        /// <exception cref="T:System.ArgumentNullException">Path is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="T:System.ArgumentException">Path is an empty string (""), contains only white space, or contains one or more
        /// invalid characters. -or-Path refers to a non-file device, such as "con:", "com1:",
        /// "lpt1:", etc. in an NTFS environment.</exception>
        /// <exception cref="T:System.NotSupportedException">Path refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in a non-NTFS
        /// environment.</exception>
        /// <exception cref="T:System.IO.FileNotFoundException">The directory specified by path could not be found.</exception>
        /// <exception cref="T:System.IO.IOException">The directory specified by path is not empty. -or- The directory is the application's
        /// current working directory. -or- The directory specified by path is read-only.
        /// -or- There is an open handle on the directory, and the operating system is Windows
        /// XP or earlier. This open handle can result from enumerating directories and
        /// files. For more information, see How to: Enumerate Directories and Files.</exception>
        public void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Deletes a directory.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        /// <param name="recursive">True to remove directories, subdirectories, and files in path; otherwise, false.</param>
        /// <param name="errorIfNotFound">ErrorIfNotFound</param>
        /// <exception cref="T:System.ArgumentNullException">Path is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="T:System.ArgumentException">Path is an empty string (""), contains only white space, or contains one or more
        /// invalid characters. -or-Path refers to a non-file device, such as "con:", "com1:",
        /// "lpt1:", etc. in an NTFS environment.</exception>
        /// <exception cref="T:System.NotSupportedException">Path refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in a non-NTFS
        /// environment.</exception>
        /// <exception cref="T:System.IO.FileNotFoundException">The directory specified by path could not be found.</exception>
        /// <exception cref="T:System.IO.IOException">The directory specified by path is not empty. -or- The directory is the application's
        /// current working directory. -or- The directory specified by path is read-only.
        /// -or- There is an open handle on the directory, and the operating system is Windows
        /// XP or earlier. This open handle can result from enumerating directories and
        /// files. For more information, see How to: Enumerate Directories and Files.</exception>
        public void DeleteDirectory(string path, bool recursive, bool errorIfNotFound)
        {
            // With errorIfNotFound false, a missing directory is skipped; with true,
            // Directory.Delete runs and throws DirectoryNotFoundException for it.
            if (errorIfNotFound || Directory.Exists(path))
            {
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// Empty directory.
        /// </summary>
        /// <param name="path">The name of the directory to empty.</param>
        /// <param name="errorIfNotFound">ErrorIfNotFound</param>
        public void EmptyDirectory(string path, bool errorIfNotFound)
        {
            // The directory itself stays; only its files and subfolders are removed. Every
            // exception is logged rather than thrown, including the one for a missing path when
            // errorIfNotFound is true. The first failure ends the run and leaves the remaining
            // entries in place.
            try
            {
                if (errorIfNotFound || Directory.Exists(path))
                {
                    // delete the top level files.
                    foreach (string filePath in Directory.GetFiles(path))
                    {
                        // A read-only file raises UnauthorizedAccessException here, which stops
                        // the whole emptying.
                        File.Delete(filePath);
                    }

                    // delete all directories recursively
                    foreach (string directoryPath in Directory.GetDirectories(path))
                    {
                        // Recursive delete, so each subfolder goes with all its content.
                        DeleteDirectory(directoryPath, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to empty directory: {path}", path);
            }
        }

        /// <summary>
        /// Moves a directory to destination.
        /// </summary>
        /// <param name="sourceDirName">The path of the file or directory to move.</param>
        /// <param name="destDirName">The path to the new location for sourceDirName.</param>
        /// <exception cref="T:System.ArgumentNullException">sourceDirName or destDirName is a null reference.</exception>
        /// <exception cref="T:System.ArgumentException">
        /// sourceDirName or destDirName is an empty string, contains only white space,
        /// or contains one or more invalid characters. -or- sourceDirName refers to a
        /// device that is not a disk drive such as "con:", "com1:", and so on.
        /// </exception>
        /// <exception cref="T:System.NotSupportedException">sourceDirName or destDirName refers to a device that is not a disk drive.</exception>
        /// <exception cref="T:System.IO.DirectoryNotFoundException">The path specified by sourceDirName is invalid, such as being on an unmapped
        /// drive.</exception>
        /// <exception cref="T:System.IO.IOException">
        /// The sourceDirName and destDirName parameters refer to the same file or directory.
        /// -or- destDirName already exists.
        /// </exception>
        /// <exception cref="T:System.UnauthorizedAccessException">The caller does not have the required permission.</exception>
        public void MoveDirectory(string sourceDirName, string destDirName)
        {
            // destDirName must not exist yet, and both paths must be on the same volume, or
            // IOException is thrown.
            Directory.Move(sourceDirName, destDirName);
        }

        /// <summary>
        /// Creates a directory.
        /// </summary>
        /// <param name="path">The name of the directory to create.</param>
        /// <exception cref="T:System.ArgumentNullException">Path is a null reference (Nothing in Visual Basic).</exception>
        /// <exception cref="T:System.ArgumentException">Path is an empty string (""), contains only white space, or contains one or more
        /// invalid characters. -or-Path refers to a non-file device, such as "con:", "com1:",
        /// "lpt1:", etc. in an NTFS environment.</exception>
        /// <exception cref="T:System.NotSupportedException">Path refers to a non-file device, such as "con:", "com1:", "lpt1:", etc. in a non-NTFS
        /// environment.</exception>
        /// <exception cref="T:System.IO.DirectoryNotFoundException">
        /// The specified path is invalid (for example, it is on an unmapped drive).
        /// </exception>
        public DirectoryInfo CreateDirectory(string path)
        {
            // Creates any missing parents; if the directory already exists, its info is returned
            // and nothing changes.
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Copies the directory from source to destination.
        /// </summary>
        /// <param name="sourceDirectoryName">Source directory name.</param>
        /// <param name="destinationDirectoryName">Destination directory name.</param>
        public void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName)
        {
            var diDestination = new DirectoryInfo(destinationDirectoryName);
            var diSource = new DirectoryInfo(sourceDirectoryName);
            // Copying merges into an existing destination instead of replacing it; see CopyAll.
            CopyAll(diSource, diDestination);
        }

        /// <summary>
        /// Gets the parent directory information.
        /// </summary>
        /// <param name="path">The path of the folder in which folder info is required.</param>
        /// <returns>The parent directory information.</returns>
        public DirectoryInfo GetParent(string path)
        {
            return Directory.GetParent(path);
        }

        /// <summary>
        /// Gets the directory information.
        /// </summary>
        /// <param name="directoryPath">The path of the folder in which folder info is required.</param>
        /// <returns>The directory information.</returns>
        public DirectoryInfo GetDirectoryInfo(string directoryPath)
        {
            // Building a DirectoryInfo does not touch the disk, so a missing path only fails
            // later, when it is used.
            return new DirectoryInfo(directoryPath);
        }

        /// <summary>
        /// Returns the directory contained within the searched parent directory.
        /// </summary>
        /// <param name="directoryInfo">The directory info of the folder that needs to be searched.</param>
        /// <returns>The directory contained within the parent folder.</returns>
        public DirectoryInfo[] GetDirectories(DirectoryInfo directoryInfo)
        {
            return directoryInfo.GetDirectories();
        }

        /// <summary>
        /// Gets the access control of the directory.
        /// </summary>
        /// <param name="path">The directory path in which access control are changed.</param>
        /// <returns>DirectorySecurity.</returns>
        public DirectorySecurity GetAccessControl(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            // Returns an in-memory copy of the ACL. Edits made through RemoveAccessRuleSpecific,
            // SetAccessRuleProtection and AddAccessRule take effect only after SetAccessControl
            // writes the copy back, so the order is get, edit, set.
            return directoryInfo.GetAccessControl();
        }

        /// <summary>
        /// Removes the specified inherited access control.
        /// </summary>
        /// <param name="directorySecurity">The directory security in which access control are changed.</param>
        /// <param name="rule">Acccess control rule to be removed.</param>
        /// <exception cref="T:System.SystemException">If a authorization rule for the current user</exception>
        public void RemoveAccessRuleSpecific(DirectorySecurity directorySecurity, FileSystemAccessRule rule)
        {
            // Removes only a rule that matches in every field, including rights and inheritance
            // flags; a rule that only partly matches is left.
            directorySecurity.RemoveAccessRuleSpecific(rule);
        }

        /// <summary>
        /// Gets the access control list from the directory.
        /// </summary>
        /// <param name="directorySecurity">The directory security in which access control are changed.</param>
        /// <param name="includeExplicit">Specifies whether to include explicit access control rules.</param>
        /// <param name="includeInherited">Specifies whether to include access control rules that are inherited from the parent folder.</param>
        /// <param name="targetType">The type of the object to be returned.</param>
        /// <returns>The collection of access control objects of the specifed target type.</returns>
        public AuthorizationRuleCollection GetAccessRules(DirectorySecurity directorySecurity, bool includeExplicit, bool includeInherited, Type targetType)
        {
            // targetType must be an IdentityReference type such as NTAccount or
            // SecurityIdentifier; the identities in the returned rules are translated to it.
            return directorySecurity.GetAccessRules(includeExplicit, includeInherited, targetType);
        }

        /// <summary>
        /// Sets the access control on the directory.
        /// </summary>
        /// <param name="path">The directory path in which access control are changed.</param>
        /// <param name="directorySecurity">The directory security in which access control are changed.</param>
        public void SetAccessControl(string path, DirectorySecurity directorySecurity)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // Writes the ACL to the directory; this is the step that applies edits made on
            // directorySecurity.
            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        /// Sets the access control on the file.
        /// </summary>
        /// <param name="path">The file path in which access control are changed.</param>
        /// <param name="fileSecurity">The file security in which access control are changed.</param>
        public void SetAccessControl(string path, FileSecurity fileSecurity)
        {
            FileInfo fileInfo = new FileInfo(path);
            // Same write step for a single file, using a FileSecurity.
            fileInfo.SetAccessControl(fileSecurity);
        }

        /// <summary>
        /// Sets the type of inheritance access rules and audit rules on the directory.
        /// </summary>
        /// <param name="directorySecurity">The directory security in which inheritance type of access control are changed.</param>
        /// <param name="isProtected">True to disallow inheritance; otherwise, false.</param>
        /// <param name="preserveInheritance">True to preserve inherited access rules; otherwise, false.</param>
        public void SetAccessRuleProtection(DirectorySecurity directorySecurity, bool isProtected, bool preserveInheritance)
        {
            // With isProtected true, inheritance from the parent stops, and preserveInheritance
            // then decides whether inherited rules are kept as explicit copies or dropped. Only
            // the in-memory object changes here.
            directorySecurity.SetAccessRuleProtection(isProtected, preserveInheritance);
        }

        /// <summary>
        /// Adds the access rule for the directory.
        /// </summary>
        /// <param name="directorySecurity">The directory security in which access control are changed.</param>
        /// <param name="rule">The filesystem rule that should be applied to the directory.</param>
        public void AddAccessRule(DirectorySecurity directorySecurity, FileSystemAccessRule rule)
        {
            // Rules with the same identity and type may be merged into one; nothing is applied
            // until SetAccessControl.
            directorySecurity.AddAccessRule(rule);
        }

        /// <summary>
        /// Returns an array of strings representing the names of the subdirectories inside the path.
        /// </summary>
        /// <param name="path">The path to search for subdirectories from.</param>
        /// <returns>Array of strings representing the names of the subdirectories inside the directory.</returns>
        public string[] GetDirectories(string path)
        {
            // Returns full paths, top level only.
            return Directory.GetDirectories(path);
        }

        /// <summary>
        /// Returns an array of file info objects for the filtered directory information.
        /// </summary>
        /// <param name="directoryInfo">Directory Info object from which to filter the files info objects.</param>
        /// <returns>Array of file info objects for the filtered directory information.</returns>
        public FileInfo[] GetFiles(DirectoryInfo directoryInfo)
        {
            // Top level only, with no guaranteed order.
            return directoryInfo.GetFiles();
        }

        /// <summary>
        /// Returns an array of strings representing the names of the files inside the path.
        /// </summary>
        /// <param name="path">Directory path From which to get the files.</param>
        /// <returns>Array of strings representing the names of the files inside the directory.</returns>
        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        /// <summary>
        /// Returns an array of strings representing the names of the files inside the path.
        /// </summary>
        /// <param name="path">Directory path From which to get the files.</param>
        /// <param name="searchPattern">Search Pattern to filter the files.</param>
        /// <returns>Array of strings representing the names of the files inside the directory.</returns>
        public string[] GetFiles(string path, string searchPattern)
        {
            // Top level only; the pattern supports * and ?. A three-letter extension pattern such
            // as "*.txt" also matches longer extensions that begin with it.
            return Directory.GetFiles(path, searchPattern);
        }

        /// <summary>
        /// Gets File Information.
        /// </summary>
        /// <param name="fileName">File Name For Which Information Is Needed.</param>
        /// <returns>File Information For File Name.</returns>
        public FileInfo GetFileInfo(string fileName)
        {
            // Does not touch the disk; properties such as Length fail later if the file is
            // missing.
            return new FileInfo(fileName);
        }

        /// <summary>
        /// Gets File Information for given search pattern.
        /// </summary>
        /// <param name="searchDir">Directory to search</param>
        /// <param name="searchPattern">Pattern to serach for in directory</param>
        /// <returns>File Information For the given patter</returns>
        public ICollection<FileInfo> GetFileInfo(string searchDir, string searchPattern)
        {
            var searchDirInfo = new DirectoryInfo(searchDir);
            // Returns the FileInfo array typed as a collection; top level only.
            return searchDirInfo.GetFiles(searchPattern);
        }

        /// <summary>
        ///  Opens a compressed file for reading.
        /// </summary>
        /// <param name="archiveFileName">File name of the compressed file.</param>
        public ZipArchive OpenZipArchive(string archiveFileName)
        {
            // The archive is read-only and keeps the file open until the caller disposes it.
            return ZipFile.OpenRead(archiveFileName);
        }

        /// <summary>
        ///  Unzips a compressed file.
        /// </summary>
        /// <param name="file">File name of the compressed file.</param>
        /// <param name="extractLocation">Folder to which the unzipped files should be placed.</param>
        public void Unzip(string file, string extractLocation)
        {
            // Creates extractLocation if it is missing, and throws IOException if it already holds
            // a file with the same name as any entry.
            ZipFile.ExtractToDirectory(file, extractLocation);
        }

        /// <summary>
        ///  Disables the WOW64 file system redirection for the current thread.
        /// </summary>
        /// <param name="ptr">
        /// object to be passed into the Wow64RevertWow64FsRedirection to properly resotre the traffic.
        /// </param>
        public bool Wow64DisableWow64FsRedirection(ref IntPtr ptr)
        {
            // ptr receives the value that must later be passed to Wow64RevertWow64FsRedirection on
            // the same thread; both calls go through dllImports.
            return dllImports.Wow64DisableWow64FsRedirectionWrapper(ref ptr);
        }

        /// <summary>
        ///  Restores WOW64 file system redirection for the calling thread.
        /// </summary>
        /// <param name="ptr">
        /// object to be passed into the Wow64RevertWow64FsRedirection to properly resotre the traffic.
        /// </param>
        public bool Wow64RevertWow64FsRedirection(IntPtr ptr)
        {
            // Pass the ptr filled by Wow64DisableWow64FsRedirection.
            return dllImports.Wow64RevertWow64FsRedirectionWrapper(ptr);
        }

        /// <summary>
        ///  Gets the files of a directory.
        /// </summary>
        /// <param name="path">Path in which the files are to be searched.</param>
        /// <param name="searchPattern">Filter for the file name.</param>
        /// <param name="searchOption">Option to include or exclude subdirectories.</param>
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            // With AllDirectories, every subfolder is searched as well.
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        /// <summary>
        ///  Gets a file Name from the path.
        /// </summary>
        /// <param name="path">The full file path from which the File name to be returned.</param>
        public string GetFileName(string path)
        {
            // Returns the part after the last separator, or an empty string for a path ending in a
            // separator.
            return Path.GetFileName(path);
        }

        /// <summary>
        ///  Gets a file stream writter.
        /// </summary>
        /// <param name="filePath">The file path in which the steam writter object need to be created.</param>
        /// <param name="append">bool.</param>
        public StreamWriter GetStreamWriter(string filePath, bool append)
        {
            // append false overwrites and true adds at the end; the file is created if missing,
            // and the caller must dispose the writer.
            return new StreamWriter(filePath, append);
        }

        /// <summary>
        ///  Gets a file stream writter.
        /// </summary>
        /// <param name="filePath">The file path in which the steam writter object need to be created.</param>
        /// <param name="append">Stream to append or not.</param>
        /// <param name="encoding">Encoding for the writter.</param>
        public StreamWriter GetStreamWriter(string filePath, bool append, System.Text.Encoding encoding)
        {
            // Same as the overload above, with the encoding chosen by the caller.
            return new StreamWriter(filePath, append, encoding);
        }

        /// <summary>
        /// Creates a compressed zip archive file from the specified source directory.
        /// </summary>
        /// <param name="sourceDirectoryName">The directory from which the zip archive file is to be created.</param>
        /// <param name="destinationArchiveFileName">The full path of the resulting zip archive file.</param>
        public void ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName)
        {
            // Throws IOException if the archive already exists; the folder's contents become the
            // entries, without the folder itself.
            ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName);
        }

        /// <summary>
        /// Gets a file Version.
        /// </summary>
        /// <param name="fileName">The file Name from which the Version info is retrieved.</param>
        public string GetFileVersion(string fileName)
        {
            // Returns the version string exactly as stored in the file's version resource, or null
            // when there is none; GetVersion gives a numeric form.
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName).FileVersion;
        }

        /// <summary>
        /// Gets a file Version up to 4 part version upto revision.
        /// </summary>
        /// <param name="fileName">The file Name from which the Version info is retrieved.</param>
        public Version GetVersion(string fileName)
        {
            System.Diagnostics.FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
            // Built from the numeric parts, so parts 10, 0, 19041 and 1 give 10.0.19041.1, and a
            // file without version info gives 0.0.0.0. A missing file throws
            // FileNotFoundException.
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }

        /// <summary>
        /// Returns an enumerable collection of file names that matches a search pattern in a specified path.
        /// </summary>
        /// <param name="path">Path under which the search needs to be performed.</param>
        /// <param name="searchPattern">Search pattern to filter file names.</param>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            // Lazy: the directory is read while the caller enumerates, so errors may appear then
            // rather than here.
            return Directory.EnumerateFiles(path, searchPattern);
        }

        /// <summary>
        /// Returns the date and time the specified file was last written to.
        /// </summary>
        /// <param name="path">File path whose write date and time start the search.</param>
        public DateTime GetLastWriteTime(string path)
        {
            // Returns local time. A missing file does not throw; it yields a fixed placeholder
            // time.
            return System.IO.File.GetLastWriteTime(path);
        }

        /// <summary>
        /// Returns if a path has any specified extension.
        /// </summary>
        /// <param name="filePath">File path.</param>
        public bool HasExtension(string filePath)
        {
            // True only if the part after the last separator has a dot followed by at least one
            // character.
            return Path.HasExtension(filePath);
        }

        /// <summary>
        /// Gets the file version upto revision for a file.
        /// </summary>
        /// <param name="fileName">filename</param>
        public Version GetFileVersionWithRevision(string fileName)
        {
            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
            if (fileVersionInfo != null)
            {
                // Same numeric parts as GetVersion.
                return new Version(fileVersionInfo.FileMajorPart, fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);
            }

            return null;
        }

        /// <summary>
        /// To Unzip a given file to its local path
        /// </summary>
        /// <param name="filePath">filename</param>
        /// <param name="unpackTo">local path</param>
        public bool UnZipFile(string filePath, string unpackTo)
        {
            // Any failure is logged and reported as false rather than thrown, such as a missing
            // archive or an entry clashing with an existing file in unpackTo.
            try
            {
                FileInfo fileAsset = GetFileInfo(filePath);
                if (fileAsset == null)
                {
                    return false;
                }

                logger.LogDebug("Retrieving the zip file {0} from the target folder {1}", fileAsset, filePath);
                // FullName resolves a relative filePath against the current directory before
                // extraction.
                Unzip(fileAsset.FullName, unpackTo);
                logger.LogDebug("Completed extracting the zip file to the target folder");
            }
            catch (Exception ex)
            {
                logger.LogError("Unpacking Failed {0}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="path">Path of the file.</param>
        /// <returns></returns>
        public FileStream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        /// <summary>
        /// GetFileHash checksum.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetFileHash(string path)
        {
            // A missing file gives null and a log entry rather than an exception.
            if (!IsFileExists(path))
            {
                logger.LogError("FileNotFound: {path}", path);
                return null;
            }

            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                // This constructor shares the file only for reading, so it throws if another
                // handle has the file open for writing.
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // The result is 64 uppercase hex characters; for example, bytes AB and 01
                    // become "AB-01" from BitConverter and then "AB01".
                    return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// copy  a whole directory from source to destination directory.
        /// </summary>
        /// <param name="source">DirectoryInfo object of source directory.</param>
        /// <param name="target">DirectoryInfo object of destination directory.</param>
        private void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Creating an existing folder does nothing, so copying merges into it, and files with
            // the same name are overwritten because CopyTo gets true. Source x.txt and B\y.txt
            // copied into T give T\x.txt and T\B\y.txt, and other files already in T stay.
            Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing subfolder when there is one, and the
                // recursion goes depth first.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(source: diSourceSubDir, target: nextTargetSubDir);
            }
        }

        public string GetFileNameWithoutExtension(string filePath)
        {
            // Only the last extension is removed, so "pkg.tar.gz" gives "pkg.tar".
            return Path.GetFileNameWithoutExtension(filePath);
        }

        public string GetExtension(string filePath)
        {
            // Includes the dot, as in ".zip", or returns an empty string when there is no
            // extension; this is the form the extension lookup in
            // GetFileWithExtensionExistsInDirectory compares against.
            return Path.GetExtension(filePath);
        }
    }
}
