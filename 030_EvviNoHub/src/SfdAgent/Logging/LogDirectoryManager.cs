/*
 * Removes old log files and grants read access on a log folder. DeleteExpiredLogs checks that the
 * folder exists, then runs DeleteExpiredFiles once for .log and once for .etl files.
 * DeleteExpiredFiles visits the folder and its direct subfolders and hands each match to
 * TryDeleteFile, which applies the age test and deletes. Errors during cleanup are written to
 * Trace and swallowed, so the cleanup calls never throw. SetDirUserReadAccess, by contrast, throws
 * when the folder is missing and lets ACL errors propagate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace EvviNo.Hub.SfdAgent.Logging
{
    /// <summary>
    /// Helper class for cleaning up the log folder.
    /// </summary>
    public static class LogDirectoryManager
    {
        public static void TryDeleteFile(string filePath, TimeSpan validAge)
        {
            try
            {
                // A file counts as old when it was last written before now minus validAge. For
                // example, with a 14-day age and the clock at noon, files last written more than
                // 14 days before that noon are deleted. Local time is used on both sides of the
                // comparison.
                var validAgeDate = DateTime.Now.Subtract(validAge);
                // A zero age deletes every matching file regardless of its timestamp.
                if (validAge == TimeSpan.Zero || File.GetLastWriteTime(filePath) < validAgeDate)
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("LogDirectoryManager.TryDeleteFile - " + ex.ToString());
            }
        }

        public static void DeleteExpiredFiles(string folderPath, string searchPattern, TimeSpan validAge)
        {
            try
            {
                foreach (var filePath in Directory.EnumerateFiles(folderPath, searchPattern))
                {
                    TryDeleteFile(filePath, validAge);
                }

                // Only one level of subfolders is searched; deeper folders are not visited.
                foreach (var dir in Directory.EnumerateDirectories(folderPath))
                {
                    foreach (var filePath in Directory.EnumerateFiles(dir, searchPattern))
                    {
                        TryDeleteFile(filePath, validAge);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while enumerating stops the remaining files for this pattern only;
                // the caller still runs its second pattern.
                Trace.TraceError("LogDirectoryManager.DeleteExpiredFiles - " + ex.ToString());
            }
        }

        public static void DeleteExpiredLogs(string logFolderPath, TimeSpan validAge)
        {
            // A null, empty or missing folder is ignored without error.
            if (string.IsNullOrEmpty(logFolderPath) || !Directory.Exists(logFolderPath))
            {
                return;
            }

            DeleteExpiredFiles(logFolderPath, "*.log", validAge);

            // Delete the etw tracing logs as well.
            DeleteExpiredFiles(logFolderPath, "*.etl", validAge);
        }

        /// <summary>
        /// Method will set the folder named <paramref name="dirPath"/> to be read/execute access for the 
        /// <see cref="WellKnownSidType.BuiltinUsersSid"/> and it will also set all the files directly in that folder
        /// to be read/execute access.
        /// </summary>
        /// <param name="dirPath">Absolute path to the directory</param>        
        public static void SetDirUserReadAccess(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                throw new DirectoryNotFoundException(dirPath);
            }

            // The BUILTIN Users group is resolved by its well-known SID, so the lookup does not
            // depend on the localized account name.
            IdentityReference accounts = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

            // Inheritable rule, so files and subfolders created later also get read and execute
            // for the group.
            var rule = new FileSystemAccessRule(accounts,
                                                FileSystemRights.ReadAndExecute,
                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, 
                                                PropagationFlags.None,
                                                AccessControlType.Allow);

            var dirInfo = new DirectoryInfo(dirPath);
            var dirAcl = dirInfo.GetAccessControl();
            // SetAccessRule replaces any existing Allow rule for the group on the folder. The file
            // loop below uses AddAccessRule, which merges with existing rules.
            dirAcl.SetAccessRule(rule);
            dirInfo.SetAccessControl(dirAcl);

            // Files cannot pass rights on, so their rule carries no inheritance flags.
            rule = new FileSystemAccessRule(accounts,
                                            FileSystemRights.ReadAndExecute, 
                                            InheritanceFlags.None, 
                                            PropagationFlags.None, 
                                            AccessControlType.Allow);

            // Only files directly inside the folder are updated here.
            foreach (var file in dirInfo.GetFiles())
            {
                var fileAcl = file.GetAccessControl();
                fileAcl.AddAccessRule(rule);
                file.SetAccessControl(fileAcl);
            }
        }
    }
}
