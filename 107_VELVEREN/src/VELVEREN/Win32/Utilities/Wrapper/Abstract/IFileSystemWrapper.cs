using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Text;

namespace VELVEREN.Win32.Utilities.Wrapper.Abstract
{
    /// <summary>
    /// Wrapper over System.IO file system operations
    /// </summary>
    public interface IFileSystemWrapper
    {
        /// <summary>
        /// Create and return file write placeholder
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        FileStream CreateFile(string path);

        /// <summary>
        /// Returns boolean flag to indicate the presence of a file at the specified location
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        bool IsFileExists(string directoryPath, string fileName);

        bool IsFileExists(string filePath);

        /// <summary>
        /// Returns file information if any, with the required extension
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        FileInfo GetFileWithExtensionExistsInDirectory(string directoryPath, string extension);

        /// <summary>
        /// Opens a binary file, saves text in the file, and closes the file.
        /// If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="fileName"></param>
        /// <param name="content"></param>
        void WriteAllText(string directoryPath, string fileName, string content);

        /// <summary>
        /// Read file to a stream
        /// </summary>
        /// <returns></returns>
        FileStream OpenRead(string path);

        /// <summary>
        /// Load the file into a memory a string
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        string ReadAllText(string filePath);

        /// <summary>
        /// Returns contents of a file as a byte array
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        byte[] ReadAllBytes(string filePath);

        /// <summary>
        /// Get contents of a text file as a collection of string.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        string[] ReadAllLines(string filePath);

        /// <summary>
        /// Moves the specified file to a new location
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destFileName"></param>
        void FileMove(string sourceFileName, string destFileName);

        /// <summary>
        /// Opens a binary file, saves text in the file, and closes the file.
        /// If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="content"></param>
        void WriteAllText(string filePath, string content);

        /// <summary>
        /// Opens a binary file, saves bytes in the file, and close the file.
        /// If the target file already exists, it is overwritten
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="bytes"></param>
        void WriteAllBytes(string filePath, byte[] bytes);

        /// <summary>
        /// Returns the file information of the file found in the given search path
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        FileInfo GetFileInfo(string fileName);

        /// <summary>
        /// Returns a random fileName
        /// </summary>
        /// <returns></returns>
        string GetRandomFileName();

        /// <summary>
        /// Returns the directory name of the given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        string GetDirectoryName(string path);

        /// <summary>
        /// Returns the Directory Info of the parent directory for the given directory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        DirectoryInfo GetDirectoryParent(string path);
        string GetPathRoot(string path);

        /// <summary>
        /// Sets attributes of a file ( Read-Only, Hidden, Archive, Temporary/ or None of three )
        /// </summary>
        /// <param name="path">File path for the file</param>
        /// <param name="fileAttributes">File attribute either ar Read-Only, Hidden, Archive or Temporary/None</param>
        void SetAttributes(string path, FileAttributes fileAttributes);

        /// <summary>
        /// Returns attributes of a file ( Read-Only, Hidden, Archive, Temporary/ or None of three )
        /// </summary>
        /// <param name="path">File path for the file</param>
        /// <returns>File Attributes</returns>
        FileAttributes GetAttributes(string path);

        /// <summary>
        /// Check if the given directory exists in the system or not
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        bool IsDirectoryExists(string path);

        /// <summary>
        /// Deletes a file at the given location
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="fileName"></param>
        void DeleteFile(string directoryPath, string fileName);

        /// <summary>
        /// Deletes a file at the given location with exception handling
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <param name="fileName"></param>
        /// <param name="errorIfNotFound"></param>
        void DeleteFile(string directoryPath, string fileName, bool errorIfNotFound);

        void DeleteFile(string filePath);

        void DeleteFile(string filePath, bool errorIfNotFound);

        /// <summary>
        /// Deletes the list of files, if found
        /// </summary>
        /// <param name="files"></param>
        void DeleteFiles(IEnumerable<string> files);

        /// <summary>
        /// Copies an existing file to a new file. Overwriting a file of the same name is allowed
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="destinationFile"></param>
        /// <param name="overwrite"></param>
        void CopyFile(string sourceFile, string destinationFile, bool overwrite);

        /// <summary>
        /// Copies an existing file to a new file.
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="destinationFile">The name of the destination file. This cannot be a directory or an existing file.</param>
        /// <param name="overwrite">True if the destination file can be overwritten; otherwise, false</param>
        void CopyTo(FileInfo fileInfo, string destinationFile, bool overwrite = false); 

        /// <summary>
        /// Delets a directory present at the mentioned path
        /// </summary>
        /// <param name="path"></param>
        void DeleteDirectory(string path);

        /// <summary>
        /// Deletes a directory present at the mentioned path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="recursive"></param>
        void DeleteDirectory(string path, bool recursive);

        /// <summary>
        /// Deletes a directory present at the mentioned path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="recursive"></param>
        /// <param name="errorIfNotFound"></param>
        void DeleteDirectory(string path, bool recursive, bool errorIfNotFound);

        /// <summary>
        /// Empty the contents of a directory
        /// </summary>
        /// <param name="path">The path to the directory to empty</param>
        /// <param name="errorIfNotFound">Whether to throw exception if the path isn't found. 
        /// path not found & directory not empty, throw exception. 
        /// path found & directory not empty, empty directory. 
        /// path not found & directory empty, do nothing.
        /// path found & directory empty, do nothing.
        /// </param>
        void EmptyDirectory(string path, bool errorIfNotFound);

        /// <summary>
        /// Unzips a file to the destinations specified
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="unpackTo"></param>
        /// <returns></returns>
        bool UnZipFile(string filePath, string unpackTo);

        /// <summary>
        /// Moves a file or a directory and its contents to a new location.
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        void MoveDirectory(string sourceDirName, string destDirName);

        /// <summary>
        /// Creates a directory in the file system.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        DirectoryInfo CreateDirectory(string path);

        /// <summary>
        /// Copies a directory and its contents to a new location
        /// </summary>
        /// <param name="sourceDirectoryName"></param>
        /// <param name="destinationDirectoryName"></param>
        void CopyDirectory(string sourceDirectoryName, string destinationDirectoryName);

        /// <summary>
        /// Retrieves the parent directory of the specified path, including both absolute and relative paths.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        DirectoryInfo GetParent(string path);

        /// <summary>
        /// Gets a DirectoryInfo object representing the specified path.
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <returns></returns>
        DirectoryInfo GetDirectoryInfo(string directoryPath);
        DirectoryInfo[] GetDirectories(DirectoryInfo directoryInfo);
        /// <summary>
        /// Adds an access rule to DirectorySecurity
        /// </summary>
        /// <param name="directorySecurity">Directory Security</param>
        /// <param name="rule">File System Access Rule</param>
        void AddAccessRule(DirectorySecurity directorySecurity, FileSystemAccessRule rule);
        string[] GetDirectories(string path);
        DirectorySecurity GetAccessControl(string path);
        /// <summary>
        /// Removes a previously added access rule from directory security
        /// </summary>
        /// <param name="directorySecurity"></param>
        /// <param name="rule"></param>
        void RemoveAccessRuleSpecific(DirectorySecurity directorySecurity, FileSystemAccessRule rule);

        /// <summary>
        /// Gets a collection of rules for either specific user or for all user objects
        /// </summary>
        /// <param name="directorySecurity"></param>
        /// <param name="includeExplicit">true-to include explicit access otherwise false</param>
        /// <param name="includeInherited">true-to include inherited rules otherwise false</param>
        /// <param name="targetType">type of class based off IdentityReference - NTAccount or SecurityIdentifier.</param>
        /// <returns></returns>
        AuthorizationRuleCollection GetAccessRules(DirectorySecurity directorySecurity, bool includeExplicit,
            bool includeInherited, Type targetType);
        void SetAccessControl(string path, DirectorySecurity directorySecurity);
        void SetAccessControl(string path, FileSecurity fileSecurity);

        /// <summary>
        /// Sets the protection of the inherited Access rules
        /// </summary>
        /// <param name="directorySecurity"></param>
        /// <param name="isProtected">To protect the Object from inheriting the ACLs from its parent.</param>
        /// <param name="preserveInheritance">If the argument is true, it's inherited rules are converted to explicit rules.
        /// If the argument is false, it's inherited rules are removed.</param>
        void SetAccessRuleProtection(DirectorySecurity directorySecurity, bool isProtected, bool preserveInheritance);

        /// <summary>
        /// Gets the files in the specified directory
        /// </summary>
        /// <param name="directoryInfo">directory information for which you need files</param>
        /// <returns>list of files available in that directory</returns>
        FileInfo[] GetFiles(DirectoryInfo directoryInfo);
        
        /// <summary>
        /// Gets the list of files using the path and search pattern
        /// </summary>
        /// <param name="searchDir">Directory to search</param>
        /// <param name="searchPattern">Search pattern</param>
        /// <returns>List of files found to pattern</returns>
        ICollection<FileInfo> GetFileInfo(string searchDir, string searchPattern);

        /// <summary>
        /// Opens a zip archive from the file.
        /// </summary>
        /// <param name="archiveFileName">Archive name to be opened</param>
        /// <returns>ZipArchive object</returns>
        ZipArchive OpenZipArchive(string archiveFileName);

        /// <summary>
        /// Gets files in specific directory
        /// </summary>
        /// <param name="path">Path of directory to get files from</param>
        /// <param name="searchPattern">List filter</param>
        string[] GetFiles(string path, string searchPattern);
        void Unzip(string file, string extractLocation);
        /// <summary>
        /// This function allows a calling x86 thread to disable and revert file system re-direction
        /// This is required for c:\windows\sysnative accesss on x86 sytems when both x86 and x64 agent
        /// are running.
        /// </summary>
        /// <param name="ptr">Nullable list of IntPtr</param>
        bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        /// <summary>
        /// This function allows a calling x86 thread to disable and revert file system re-direction
        /// This is required for c:\windows\sysnative accesss on x86 sytems when both x86 and x64 agent
        /// are running.
        /// </summary>
        /// <param name="ptr">Nullable List of IntPtr</param>
        bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        /// <summary>
        /// Gets files in specific directory
        /// </summary>
        /// <param name="path">Path of directory to get files from</param>
        /// <param name="searchPattern">List filter</param>
        /// <param name="searchOption">Specifies whether to search the subdirectories as well</param>
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);

        /// <summary>
        /// Gets the filename from the path mentioned
        /// </summary>
        /// <param name="path">Path of for getting filename from</param>
        /// <returns>filename</returns>
        string GetFileName(string path);

        /// <summary>
        /// Gets the stream writer for a given filepath
        /// </summary>
        /// <param name="path">File path, it will be created if doesn't exist</param>
        /// <param name="append">Weather to overwrite the file or append to it</param>
        /// <returns>Stream writer instance</returns>
        StreamWriter GetStreamWriter(string path, bool append);
        StreamWriter GetStreamWriter(string path, bool append, Encoding encoding);
        void ZipDirectory(string sourceDirectoryName, string destinationArchiveFileName);

        string GetFileVersion(string fileName);

        IEnumerable<string> EnumerateFiles(string path, string searchPattern);

        /// <summary>
        /// Gets the last write time for a file
        /// </summary>
        /// <param name="path">Filepath for which to get the last write time</param>
        /// <returns>Last write time</returns>
        DateTime GetLastWriteTime(string path);

        /// <summary>
        /// Determined whether the file has an extension
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>true if extension is preset else false</returns>
        bool HasExtension(string filePath);

        /// <summary>
        /// Gets the length of the file at the specified path
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File length as a long</returns>
        long GetLength(string filePath);

        Version GetVersion(string fileName);

        string[] GetFiles(string path);

        /// <summary>
        /// Gets the file version with revision
        /// </summary>
        /// <param name="fileName">file path with name</param>
        Version GetFileVersionWithRevision(string fileName);

        /// <summary>
        /// Get hash of a file
        /// </summary>
        /// <param name="path">File to get hash</param>
        string GetFileHash(string path);

        /// <summary>
        /// Gets the file name without the extension
        /// </summary>
        /// <param name="filePath">File path with extension</param>
        /// <returns>File name without extension</returns>
        string GetFileNameWithoutExtension(string filePath);

        /// <summary>
        /// Gets the extension of the given file path
        /// </summary>
        /// <param name="filePath">Path of file</param>
        /// <returns>The extension</returns>
        string GetExtension(string filePath);
    }
}
