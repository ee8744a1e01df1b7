/*
 * Gives the agent a mockable layer over System.IO. Almost every member forwards one call to File,
 * Directory, Path, FileInfo, DirectoryInfo or the ACL types and adds no checks of its own, so the
 * framework's exceptions reach the caller unchanged. Overloads that take a folder and a name only
 * join the two with Path.Combine and forward to the single-path overload. The only logic of its
 * own is the recursive copy: CopyDirectory hands two DirectoryInfo objects to CopyAll. ACL changes
 * follow a read, edit, write order: GetAccessControl returns a DirectorySecurity that the rule
 * methods edit in memory, and nothing reaches disk until SetAccessControl is called with it.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Collections.Generic;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Implementation
{
    public class FileSystemWrapper:IFileSystemWrapper
    {
        /// <summary>
        /// File.Create truncates an existing file and returns an open stream, which the caller must
        /// dispose before anyone else can open the file.
        /// </summary>
        public FileStream CreateFile(string path)
        {
            return File.Create(path);
        }

        public bool IsFileExists(string directoryPath, string fileName)
        {
            return IsFileExists(Path.Combine(directoryPath, fileName));
        }

        /// <summary>
        /// File.Exists never throws; it answers false for directories, malformed paths or files the
        /// process cannot see.
        /// </summary>
        public bool IsFileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public void DeleteFile(string directoryPath, string fileName)
        {
            DeleteFile(Path.Combine(directoryPath, fileName));
        }

        public void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        public void CopyFile(string sourceFile, string destinationFile, bool overwrite)
        {
            File.Copy(sourceFile, destinationFile, overwrite);
        }

        /// <summary>
        /// With the default of false, the copy throws IOException when the destination already
        /// exists.
        /// </summary>
        public void CopyTo(FileInfo fileInfo, string destinationFile, bool overwrite = false)
        {
            fileInfo.CopyTo(destinationFile, overwrite);
        }

        public void WriteAllText(string directoryPath, string fileName, string content)
        {
            WriteAllText(Path.Combine(directoryPath, fileName), content);
        }

        /// <summary>
        /// Creates the file when it is absent and otherwise replaces its whole content.
        /// </summary>
        public void WriteAllText(string filePath, string content)
        {
            File.WriteAllText(filePath, content);
        }

        public string ReadAllText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public byte[] ReadAllBytes(string filePath)
        {
            return File.ReadAllBytes(filePath);
        }

        public string[] ReadAllLines(string filePath)
        {
            return File.ReadAllLines(filePath);
        }

        public void FileMove(string sourceFileName, string destFileName)
        {
            File.Move(sourceFileName, destFileName);
        }

        public FileInfo GetFileInfo(string fileName)
        {
            return new FileInfo(fileName);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public DirectoryInfo GetDirectoryParent(string path)
        {
            return Directory.GetParent(path);
        }

        public string GetPathRoot(string path)
        {
            return Path.GetPathRoot(path);
        }

        public void SetAttributes(string path, FileAttributes fileAttributes)
        {
            File.SetAttributes(path, fileAttributes);
        }

        public FileAttributes GetAttributes(string path)
        {
            return File.GetAttributes(path);
        }

        public bool IsDirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// A call written as DeleteDirectory(path) binds to the one-parameter overload below, not
        /// this one; either way, unless recursive is true the call throws IOException while the
        /// directory still has entries.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive = false)
        {
            Directory.Delete(path, recursive);
        }

        public void DeleteDirectory(string path)
        {
            Directory.Delete(path, false);
        }

        public void MoveDirectory(string sourceDirName, string destDirName)
        {
            Directory.Move(sourceDirName, destDirName);
        }

        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        public void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName)
        {
            var source = new DirectoryInfo(sourceDirectoryName);
            var target = new DirectoryInfo(destinationDirectoryName);
            CopyAll(source, target);
        }

        /// <summary>
        /// Gives the same result as GetDirectoryParent; it returns null when the path is a root.
        /// </summary>
        public DirectoryInfo GetParent(string path)
        {
            return Directory.GetParent(path);
        }

        public DirectoryInfo GetDirectoryInfo(string directoryPath)
        {
            return new DirectoryInfo(directoryPath);
        }

        public DirectoryInfo[] GetDirectories(DirectoryInfo directoryInfo)
        {
            return directoryInfo.GetDirectories();
        }

        public DirectorySecurity GetAccessControl(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            return directoryInfo.GetAccessControl();
        }

        /// <summary>
        /// Removes only a rule that matches identity, rights, inheritance and type exactly; a
        /// broader or narrower rule for the same identity stays.
        /// </summary>
        public void RemoveAccessRuleSpecific(DirectorySecurity directorySecurity, FileSystemAccessRule rule)
        {
            directorySecurity.RemoveAccessRuleSpecific(rule);
        }

        public AuthorizationRuleCollection GetAccessRules(DirectorySecurity directorySecurity, bool includeExplicit, bool includeInherited, Type targetType)
        {
            return directorySecurity.GetAccessRules(includeExplicit, includeInherited, targetType);
        }

        public void SetAccessControl(string path, DirectorySecurity directorySecurity)
        {
            var directoryInfo = new DirectoryInfo(path);
            directoryInfo.SetAccessControl(directorySecurity);
        }

        public void SetAccessControl(string path, FileSecurity fileSecurity)
        {
            var fileInfo = new FileInfo(path);
            fileInfo.SetAccessControl(fileSecurity);
        }

        /// <summary>
        /// isProtected true stops inheriting from the parent, and preserveInheritance false then
        /// drops the inherited rules instead of copying them in as explicit ones.
        /// </summary>
        public void SetAccessRuleProtection(DirectorySecurity directorySecurity, bool isProtected, bool preserveInheritance)
        {
            directorySecurity.SetAccessRuleProtection(isProtected, preserveInheritance);
        }

        public void AddAccessRule(DirectorySecurity directorySecurity, FileSystemAccessRule rule)
        {
            directorySecurity.AddAccessRule(rule);
        }

        /// <summary>
        /// Lists only the immediate subdirectories, as full paths, not nested ones.
        /// </summary>
        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        public FileInfo[] GetFiles(DirectoryInfo directoryInfo)
        {
            return directoryInfo.GetFiles();
        }

        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// With append false an existing file is replaced; either way the file is created if
        /// absent, and the caller owns and must dispose the writer.
        /// </summary>
        public StreamWriter GetStreamWriter(string filePath, bool append)
        {
            return new StreamWriter(filePath, append);
        }

        /// <summary>
        /// FileVersion is null when the file carries no version resource.
        /// </summary>
        public string GetFileVersion(string fileName)
        {
            return System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName).FileVersion;
        }

        /// <summary>
        /// Enumerates lazily and only in the top directory, so errors can surface while the caller
        /// iterates rather than here.
        /// </summary>
        public IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            return Directory.EnumerateFiles(path, searchPattern);
        }

        /// <summary>
        /// Copies depth-first: it creates the target, overwrites same-named files in it, then
        /// recurses into each subdirectory. Files that exist only in the target are left in place.
        /// Example: copying A, which holds a.txt and B\b.txt, to T yields T\a.txt and T\B\b.txt,
        /// even when T did not exist before.
        /// </summary>
        private void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Create directory for target if it doesn't exist
            Directory.CreateDirectory(target.FullName);

            // Copy the files from the current source directory to the target directory.
            foreach (FileInfo fileInfo in source.GetFiles())
            {
                fileInfo.CopyTo(Path.Combine(target.FullName, fileInfo.Name), true);
            }

            // Copy each subdirectory using recursion
            foreach (var subDirectory in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing folder when it is already there, so
                // repeated copies into the same target do not fail at this step.
                var nextTargetSubDir = target.CreateSubdirectory(subDirectory.Name);
                CopyAll(subDirectory, nextTargetSubDir);
            }
        }
    }
}
