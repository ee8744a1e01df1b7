/*
 * Declares file system, path and access-control operations: reading, writing, copying, moving and
 * deleting files and directories, querying paths, attributes and versions, and editing directory
 * security. Several operations come in two forms, one taking a folder and a file name separately
 * and the other a single full path. Security edits work on DirectorySecurity objects that a path
 * is read into and written back from.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface
{
    public interface IFileSystemWrapper
    {
        FileStream CreateFile(string path);

        /// <summary>
        /// Takes the folder and the file name separately; the overload below takes one full path.
        /// </summary>
        bool IsFileExists(string directoryPath, string fileName);

        bool IsFileExists(string filePath);

        void WriteAllText(string directoryPath, string fileName, string content);

        string ReadAllText(string filePath);

        byte[] ReadAllBytes(string filePath);

        string[] ReadAllLines(string filePath);

        void FileMove(string sourceFileName, string destFileName);

        void WriteAllText(string filePath, string content);

        FileInfo GetFileInfo(string fileName);

        string GetDirectoryName(string path);

        DirectoryInfo GetDirectoryParent(string path);

        string GetPathRoot(string path);

        void SetAttributes(string path, FileAttributes fileAttributes);

        FileAttributes GetAttributes(string path);

        bool IsDirectoryExists(string path);

        void DeleteFile(string directoryPath, string fileName);

        void DeleteFile(string filePath);

        void CopyFile(string sourceFile, string destinationFile, bool overwrite);

        /// <summary>
        /// When omitted, overwrite defaults to false.
        /// </summary>
        void CopyTo(FileInfo fileInfo, string destinationFile, bool overwrite = false);

        /// <summary>
        /// When omitted, recursive defaults to false.
        /// </summary>
        void DeleteDirectory(string path, bool recursive = false);

        void MoveDirectory(string sourceDirName, string destDirName);

        DirectoryInfo CreateDirectory(string path);

        void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName);

        DirectoryInfo GetParent(string path);

        DirectoryInfo GetDirectoryInfo(string directoryPath);

        DirectoryInfo[] GetDirectories(DirectoryInfo directoryInfo);

        /// <summary>
        /// Takes a DirectorySecurity object, such as one from GetAccessControl, rather than a path;
        /// SetAccessControl pairs a path with a security object.
        /// </summary>
        void AddAccessRule(DirectorySecurity directorySecurity, FileSystemAccessRule rule);

        string[] GetDirectories(string path);

        DirectorySecurity GetAccessControl(string path);

        void RemoveAccessRuleSpecific(DirectorySecurity directorySecurity, FileSystemAccessRule rule);

        /// <summary>
        /// The flags choose explicit and inherited rules, and targetType sets the identity type the
        /// rules report, as in FileSystemSecurity.GetAccessRules.
        /// </summary>
        AuthorizationRuleCollection GetAccessRules(DirectorySecurity directorySecurity, bool includeExplicit, bool includeInherited, System.Type targetType);

        void SetAccessControl(string path, DirectorySecurity directorySecurity);

        /// <summary>
        /// This overload applies file security, while the one above applies directory security.
        /// </summary>
        void SetAccessControl(string path, FileSecurity fileSecurity);

        /// <summary>
        /// The flags mirror ObjectSecurity.SetAccessRuleProtection: isProtected blocks inherited
        /// rules, and preserveInheritance keeps them as explicit copies.
        /// </summary>
        void SetAccessRuleProtection(DirectorySecurity directorySecurity, bool isProtected, bool preserveInheritance);

        FileInfo[] GetFiles(DirectoryInfo directoryInfo);

        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);

        string[] GetFiles(string path);

        string GetFileName(string path);

        /// <summary>
        /// The append flag chooses between appending to a file and overwriting it; the returned
        /// writer is IDisposable and the caller must dispose it.
        /// </summary>
        StreamWriter GetStreamWriter(string path, bool append);

        string GetFileVersion(string fileName);

        /// <summary>
        /// Returns an IEnumerable of matches for searchPattern, unlike the array-returning GetFiles
        /// overloads.
        /// </summary>
        IEnumerable<string> EnumerateFiles(string path, string searchPattern);
    }
}
