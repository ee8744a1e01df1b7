/*
 * Provides file tasks for the health monitor through IFileSystemWrapper: finding the install
 * folder, hashing files, comparing two folders by hash, and deleting or copying folder trees.
 * ValidateServiceFileHash builds on CalculateFileHash, and GetRecoveryServicePath builds on
 * GetRecoveryServiceInstallLocation. Most methods log failures and return null, false or partial
 * results instead of throwing; DeleteDirectoryContent lets its errors reach the caller.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;

namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction
{
    public class FileActions : IPerformFileActions
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<FileActions> logger;

        public FileActions(IFileSystemWrapper fileSystemWrapper, ILogger<FileActions> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public string GetRecoveryServiceInstallLocation()
        {
            try
            {
                // Takes the folder that holds the executing assembly and returns its parent.
                // Example: an assembly in C:\Agent\Service\ gives C:\Agent. If that folder is a
                // drive root, the parent is null and reading FullName throws, so the method
                // returns null.
                return fileSystemWrapper.GetDirectoryParent(fileSystemWrapper.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get install location.");
            }

            return null;
        }

        public string GetRecoveryServicePath(string serviceFolder, string recoveryServiceProcessName)
        {
            try
            {
                // A null install location makes Path.Combine throw, which leads to the logged
                // error and a null result.
                return System.IO.Path.Combine(GetRecoveryServiceInstallLocation(), serviceFolder, recoveryServiceProcessName);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to get service path.");
            }

            return null;
        }

        public bool ValidateServiceFileHash(string primaryFilePath, string secondoryFilePath)
        {
            bool isValidated = false;

            var primaryHashDictionary = CalculateFileHash(primaryFilePath);
            var secondoryHashDictionary = CalculateFileHash(secondoryFilePath);

            // Both folders must yield the same number of file names, and every name must map to
            // the same hash. Example: {a: H1, b: H2} against {a: H1, b: H3} passes the count
            // check, matches a, fails on b and returns false. Two empty results also give false,
            // since the loop never sets the flag.
            if (primaryHashDictionary.Count == secondoryHashDictionary.Count)
            {
                foreach (var item in primaryHashDictionary)
                {
                    if (secondoryHashDictionary.TryGetValue(item.Key, out var value))
                    {
                        isValidated = true;
                        if (value != item.Value)
                        {
                            isValidated = false;
                            break;
                        }
                    }
                    else
                    {
                        isValidated = false;
                        break;
                    }
                }
            }

            return isValidated;
        }

        public void DeleteDirectoryContent(string directory)
        {
            string[] files = fileSystemWrapper.GetFiles(directory);
            string[] dirs = fileSystemWrapper.GetDirectories(directory);

            foreach (string file in files)
            {
                // Attributes are reset to Normal first because File.Delete refuses read-only
                // files.
                fileSystemWrapper.SetAttributes(file, System.IO.FileAttributes.Normal);
                fileSystemWrapper.DeleteFile(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectoryContent(dir);
                // The directory passed in is emptied but kept; only its subdirectories are
                // removed.
                fileSystemWrapper.DeleteDirectory(dir, recursive: true);
            }
        }

        public Dictionary<string, string> CalculateFileHash(string filePath)
        {
            Dictionary<string, string> hashResult = new Dictionary<string, string>();
            try
            {
                // Covers every file in the tree and keys the result by the path relative to the
                // given folder, so same-named files in different subfolders keep separate entries.
                var files = fileSystemWrapper.GetFiles(filePath, "*", System.IO.SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    using (SHA256 mySHA256 = SHA256.Create())
                    {
                        var fileBytes = fileSystemWrapper.ReadAllBytes(file);
                        var hashBytes = mySHA256.ComputeHash(fileBytes);
                        // BitConverter gives uppercase pairs joined by dashes, such as "0A-FF";
                        // removing the dashes leaves "0AFF".
                        var hash = BitConverter.ToString(hashBytes).Replace("-", string.Empty);
                        var fileName = file.StartsWith(filePath, StringComparison.OrdinalIgnoreCase)
                            ? file.Substring(filePath.Length).TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                            : file;
                        if (hashResult.ContainsKey(fileName))
                        {
                            hashResult[fileName] = hash;
                        }
                        else
                        {
                            hashResult.Add(fileName, hash);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to calculate the filehash");
            }

            // Hashes gathered before a failure are still returned, so a partial result looks like
            // a folder with fewer files.
            return hashResult;
        }

        /// <summary>
        /// Hashes one file the same way as CalculateFileHash; on any failure the error is logged
        /// and (false, empty string) is returned.
        /// </summary>
        public (bool IsValid, string Hash) TryCalculateFileHash(string file)
        {
            try
            {
                using (SHA256 mySHA256 = SHA256.Create())
                {
                    var fileBytes = fileSystemWrapper.ReadAllBytes(file);
                    var hashBytes = mySHA256.ComputeHash(fileBytes);
                    return (true, BitConverter.ToString(hashBytes).Replace("-", string.Empty));
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unable to calculate the file hash for file: {File}", file);
            }

            return (false, string.Empty);
        }

        public bool CopyDirectory(string sourceDir, string targetDir)
        {
            try
            {
                fileSystemWrapper.CreateDirectory(targetDir);

                foreach (string file in fileSystemWrapper.GetFiles(sourceDir))
                {
                    // Same-named files in the target are overwritten, and files that exist only in
                    // the target stay.
                    fileSystemWrapper.CopyFile(file, System.IO.Path.Combine(targetDir, fileSystemWrapper.GetFileName(file)), overwrite: true);
                }

                var subDirectories = fileSystemWrapper.GetDirectories(sourceDir);
                var copied = true;
                foreach (string dir in subDirectories)
                {
                    // The && short-circuits, so once one subdirectory fails the rest are not
                    // copied and the method returns false. Failures inside the recursion are
                    // logged there and come back as false.
                    copied = copied && CopyDirectory(dir, System.IO.Path.Combine(targetDir, fileSystemWrapper.GetFileName(dir)));
                }

                return copied;
            }
            catch (Exception exce)
            {
                logger.LogError(exce, "Unable to copy the files");
            }

            return false;
        }
    }
}
