using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Text;

namespace VELVEREN.Win32.Utilities.Wrapper.Abstract
{
    /// <summary>
    /// IFile system wrapper.
    /// </summary>
    public interface IFileSystemWrapper
    {
        /// <summary>
        /// Create file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>File stream.</returns>
        FileStream CreateFile(string path);

        /// <summary>
        /// Whether file exists.
        /// </summary>
        /// <param name="directoryPath">Directory path.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>True or false.</returns>
        bool IsFileExists(string directoryPath, string fileName);

        bool IsFileExists(string filePath);

        /// <summary>
        /// Get first file in directory that end with the passed extensions.
        /// </summary>
        /// <param name="directoryPath">Directory path.</param>
        /// <param name="extension">Extension.</param>
        /// <returns>File info if any.</returns>
        FileInfo GetFileWithExtensionExistsInDirectory(string directoryPath, string extension);

        /// <summary>
        /// Write all text.
        /// </summary>
        /// <param name="directoryPath">Directory path.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="content">Content.</param>
        void WriteAllText(string directoryPath, string fileName, string content);

        /// <summary>
        /// Open file and get file stream in read mode.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>File stream in read mode.</returns>
        FileStream OpenRead(string path);

        /// <summary>
        /// Read all text.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <returns>File content.</returns>
        string ReadAllText(string filePath);

        byte[] ReadAllBytes(string filePath);

        string[] ReadAllLines(string filePath);

        /// <summary>
        /// Move.
        /// </summary>
        /// <param name="sourceFileName">Source file name.</param>
        /// <param name="destFileName">Destination file name.</param>
        void FileMove(string sourceFileName, string destFileName);

        void WriteAllText(string filePath, string content);

        void WriteAllBytes(string filePath, byte[] bytes);

        /// <summary>
        /// Gets file info.
        /// </summary>
        /// <param name="fileName">File name.</param>
        /// <returns>File info.</returns>
        FileInfo GetFileInfo(string fileName);

        /// <summary>
        /// Gets random file name.
        /// </summary>
        /// <returns>Random file name.</returns>
        string GetRandomFileName();

        /// <summary>
        /// Gets directory name.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>File name as string.</returns>
        string GetDirectoryName(string path);

        /// <summary>
        /// Gets directory parent.
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <returns>Directory info.</returns>
        DirectoryInfo GetDirectoryParent(string path);

        /// <summary>
        /// Gets path root.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>Root of path.</returns>
        string GetPathRoot(string path);

        /// <summary>
        /// Sets attributes.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="fileAttributes">File attributes.</param>
        void SetAttributes(string path, FileAttributes fileAttributes);

        /// <summary>
        /// Gets attributes.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>File attributes enum.</returns>
        FileAttributes GetAttributes(string path);

        /// <summary>
        /// Whether directory exists.
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <returns>True or False.</returns>
        bool IsDirectoryExists(string path);

        /// <summary>
        /// Delete file.
        /// </summary>
        /// <param name="directoryPath">Directory path.</param>
        /// <param name="fileName">File name.</param>
        void DeleteFile(string directoryPath, string fileName);

        /// <summary>
        /// Delete file.
        /// </summary>
        /// <param name="directoryPath">Directory path.</param>
        /// <param name="fileName">File name.</param>
        /// <param name="errorIfNotFound">Error if not found.</param>
        void DeleteFile(string directoryPath, string fileName, bool errorIfNotFound);

        /// <summary>
        /// Delete file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        void DeleteFile(string filePath);

        /// <summary>
        /// Delete file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="errorIfNotFound">Error if not found</param>
        void DeleteFile(string filePath, bool errorIfNotFound);

        void DeleteFiles(IEnumerable<string> files);

        /// <summary>
        /// Copy file.
        /// </summary>
        /// <param name="sourceFile">Source file.</param>
        /// <param name="destinationFile">Destination file.</param>
        /// <param name="overwrite">Whether to overwrite.</param>
        void CopyFile(string sourceFile, string destinationFile, bool overwrite);

        void CopyTo(FileInfo fileInfo, string destinationFile, bool overwrite = false);

        /// <summary>
        /// Delete directory.
        /// </summary>
        /// <param name="path">Path.</param>
        void DeleteDirectory(string path);

        /// <summary>
        /// Delete directory.
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <param name="recursive">Whether to recursive.</param>
        void DeleteDirectory(string path, bool recursive);

        /// <summary>
        /// Delete directory.
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <param name="recursive">Whether to recursive.</param>
        /// <param name="errorIfNotFound">Error if not found.</param>
        void DeleteDirectory(string path, bool recursive, bool errorIfNotFound);

        /// <summary>
        /// Empty directory.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="errorIfNotFound">Whether to error if not found.</param>
        void EmptyDirectory(string path, bool errorIfNotFound);

        /// <summary>
        /// Unzips file.
        /// </summary>
        /// <param name="filePath">File path.</param>
        /// <param name="unpackTo">Location to unpack.</param>
        /// <returns>True on successful unzip.</returns>
        bool UnZipFile(string filePath, string unpackTo);

        /// <summary>
        /// Move.
        /// </summary>
        /// <param name="sourceDirName">Source directory name.</param>
        /// <param name="destDirName">Destination directory name.</param>
        void MoveDirectory(string sourceDirName, string destDirName);

        /// <summary>
        /// Create directory.
        /// </summary>
        /// <param name="path">Directory path.</param>
        /// <returns>Directory info object.</returns>
        DirectoryInfo CreateDirectory(string path);

        /// <summary>
        /// Copy directory.
        /// </summary>
        /// <param name="sourceDirectoryName">Source directory name.</param>
        /// <param name="destinationDirectoryName">Destination directory name.</param>
        void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName);

        /// <summary>
        /// Gets parent.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>Directory info.</returns>
        DirectoryInfo GetParent(string path);

        /// <summary>
        /// Gets directory info.
        /// </summary>
        /// <param name="directoryPath">Directory path.</param>
        /// <returns>Directory info object.</returns>
        DirectoryInfo GetDirectoryInfo(string directoryPath);

        /// <summary>
        /// Gets directories.
        /// </summary>
        /// <param name="directoryInfo">Directory info.</param>
        /// <returns>List of directory info object.</returns>
        DirectoryInfo[] GetDirectories(DirectoryInfo directoryInfo);

        /// <summary>
        /// Add access rule.
        /// </summary>
        /// <param name="directorySecurity">Directory security object.</param>
        /// <param name="rule">File system security rule.</param>
        void AddAccessRule(DirectorySecurity directorySecurity, FileSystemAccessRule rule);

        /// <summary>
        /// Gets directories.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>List of directory names.</returns>
        string[] GetDirectories(string path);

        /// <summary>
        /// Gets access control.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>Directory security object.</returns>
        DirectorySecurity GetAccessControl(string path);

        /// <summary>
        /// Remove access rule specific.
        /// </summary>
        /// <param name="directorySecurity">Directory security object.</param>
        /// <param name="rule">Access rule.</param>
        void RemoveAccessRuleSpecific(DirectorySecurity directorySecurity, FileSystemAccessRule rule);

        /// <summary>
        /// Gets access rules.
        /// </summary>
        /// <param name="directorySecurity">Directory security object.</param>
        /// <param name="includeExplicit">Whether to include explict.</param>
        /// <param name="includeInherited">Whether inherited.</param>
        /// <param name="targetType">Target type.</param>
        /// <returns>Authorization rule collections.</returns>
        AuthorizationRuleCollection GetAccessRules(DirectorySecurity directorySecurity, bool includeExplicit, bool includeInherited, System.Type targetType);

        /// <summary>
        /// Set access control.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="directorySecurity">Directory security object.</param>
        void SetAccessControl(string path, DirectorySecurity directorySecurity);

        /// <summary>
        /// Set access control.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="fileSecurity">File security object.</param>
        void SetAccessControl(string path, FileSecurity fileSecurity);

        /// <summary>
        /// Set access rule protection
        /// </summary>
        /// <param name="directorySecurity">Directory security object.</param>
        /// <param name="isProtected">Whether it is protected</param>
        /// <param name="preserveInheritance">Whether to preserve inheritance.</param>
        void SetAccessRuleProtection(DirectorySecurity directorySecurity, bool isProtected, bool preserveInheritance);

        /// <summary>
        /// Gets files.
        /// </summary>
        /// <param name="directoryInfo">Directory info.</param>
        /// <returns>List of file info.</returns>
        FileInfo[] GetFiles(DirectoryInfo directoryInfo);

        /// <summary>
        /// Get file info.
        /// </summary>
        /// <param name="searchDir">Search directory.</param>
        /// <param name="searchPattern">Search pattern.</param>
        /// <returns>Collection of file info.</returns>
        ICollection<FileInfo> GetFileInfo(string searchDir, string searchPattern);

        /// <summary>
        /// Open zip archive.
        /// </summary>
        /// <param name="archiveFileName">Archive file name.</param>
        /// <returns>Zip archive.</returns>
        ZipArchive OpenZipArchive(string archiveFileName);

        /// <summary>
        /// Gets files.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="searchPattern">Search pattern.</param>
        /// <returns>List of file names as string.</returns>
        string[] GetFiles(string path, string searchPattern);

        /// <summary>
        /// Unzip.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="extractLocation">Location to extract the files.</param>
        void Unzip(string file, string extractLocation);

        /// <summary>
        /// Wow64DisableWow64FsRedirection.
        /// </summary>
        /// <param name="ptr">IntPtr.</param>
        /// <returns>True on success.</returns>
        bool Wow64DisableWow64FsRedirection(ref nint ptr);

        /// <summary>
        /// Wow64RevertWow64FsRedirection.
        /// </summary>
        /// <param name="ptr">IntPtr.</param>
        /// <returns>True on success.</returns>
        bool Wow64RevertWow64FsRedirection(nint ptr);

        /// <summary>
        /// Get files.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="searchPattern">Search pattern.</param>
        /// <param name="searchOption">Search option.</param>
        /// <returns>List of file names.</returns>
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);

        /// <summary>
        /// Get file name.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <returns>File name as string.</returns>
        string GetFileName(string path);

        /// <summary>
        /// Get stream writer.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="append">Whether to append.</param>
        /// <returns>Stream writer.</returns>
        StreamWriter GetStreamWriter(string path, bool append);

        /// <summary>
        /// Get stream writer.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="append">Whether to append.</param>
        /// <param name="encoding">Encoding.</param>
        /// <returns>Stream writer.</returns>
        StreamWriter GetStreamWriter(string path, bool append, Encoding encoding);

        /// <summary>
        /// Zip directory.
        /// </summary>
        /// <param name="sourceDirectoryName">Source directory name.</param>
        /// <param name="destinationArchiveFileName">Destination archive file name.</param>
        void ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName);

        /// <summary>
        /// Get file version.
        /// </summary>
        /// <param name="fileName">File path.</param>
        /// <returns>File version.</returns>
        string GetFileVersion(string fileName);

        /// <summary>
        /// Enumerates the files.
        /// </summary>
        /// <param name="path">Path to the folder.</param>
        /// <param name="searchPattern">Search pattern.</param>
        /// <returns>Enumerable of files.</returns>
        IEnumerable<string> EnumerateFiles(string path, string searchPattern);

        DateTime GetLastWriteTime(string path);

        bool HasExtension(string filePath);

        long GetLength(string filePath);

        System.Version GetVersion(string fileName);

        string[] GetFiles(string path);

        System.Version GetFileVersionWithRevision(string fileName);

        string GetFileHash(string path);

        string GetFileNameWithoutExtension(string filePath);

        string GetExtension(string filePath);
    }
}
