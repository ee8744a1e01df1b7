/*
 * Copies log files from the folders listed in a package into the output path: either all files
 * whose last write time falls in a window, or only the newest file of each name category. Both
 * modes share ProcessLogFolders, which resolves each folder through PrepareFolder and then hands
 * the recursive file listing to a copy strategy. PrepareFolder substitutes placeholders, expands
 * user paths, checks that the folder exists and picks a per-user output folder. In system context
 * the folder list is first widened so every user profile gets its own copy of each user-relative
 * folder. Folder entries are changed in place, so the package's Folders list and paths differ
 * after a call.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvviNo.WUA.Diagnostic.Business.DeviceLogFile
{
    /// <summary>
    /// Collect the log files from the specified local folder structure in the device.
    /// </summary>
    public class FileCollector : IDiagnosticCollector
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        /// <summary>
        /// Used only in system context, to have a user-relative path expanded over IPC.
        /// </summary>
        private readonly IIpcHelper ipcHelper;
        private readonly IHelper helper;
        private readonly ILogger<FileCollector> logger;

        public FileCollector(
            IFileSystemWrapper fileSystem,
            IIpcHelper ipcHelper,
            IHelper helper,
            ILogger<FileCollector> logger)
        {
            this.fileSystemWrapper = fileSystem;
            this.ipcHelper = ipcHelper;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Collect files from the folders specified.
        /// </summary>
        /// <param name="packageItem">Filter/Package item details.</param>
        /// <param name="tempOutputPath">Output path.</param>
        public void Collect(
            PackageItem packageItem,
            string tempOutputPath)
        {
            // MinValue and MaxValue make the inclusive time filter accept every file.
            Collect(packageItem, DateTime.MinValue, DateTime.MaxValue, tempOutputPath);
        }

        /// <summary>
        /// Collect files between the startTime and endTime, from the folders specified.
        /// </summary>
        /// <param name="packageItem">Filter/Package item details.</param>
        /// <param name="startTime">Start time of the filter.</param>
        /// <param name="endTime">End time of the filter.</param>
        /// <param name="tempOutputPath">Output path.</param>
        public void Collect(
            PackageItem packageItem,
            DateTime startTime,
            DateTime endTime,
            string tempOutputPath)
        {
            // In user context the package folders are used as given; in system context the same
            // list is extended with one entry per other user profile and then returned.
            IList<Folder> logFoldersToCollect = !this.helper.IsSystemContext
                ? packageItem.Folders
                : this.GetAllUserFoldersToCollect(packageItem.Folders);

            ProcessLogFolders(logFoldersToCollect, tempOutputPath, (files, outputPath) =>
            {
                CopyFilesWithTimeFilter(files, outputPath, startTime, endTime);
            });
        }

        /// <summary>
        /// Collect only the latest file from each log category from the folders specified.
        /// </summary>
        /// <param name="packageItem">Filter/Package item details.</param>
        /// <param name="tempOutputPath">Output path.</param>
        public void CollectLatest(
            PackageItem packageItem,
            string tempOutputPath)
        {
            // Same folder selection as the window overload, so latest collection also covers every
            // profile in system context.
            IList<Folder> logFoldersToCollect = !this.helper.IsSystemContext
                ? packageItem.Folders
                : this.GetAllUserFoldersToCollect(packageItem.Folders);

            ProcessLogFolders(logFoldersToCollect, tempOutputPath, (files, outputPath) =>
            {
                CopyLatestFilesOnly(files, outputPath);
            });
        }

        private void ProcessLogFolders(
            IList<Folder> logFoldersToCollect,
            string tempOutputPath,
            Action<string[], string> fileProcessingAction)
        {
            // An empty list returns early; a null list falls through and the loop below iterates
            // nothing.
            if (logFoldersToCollect != null && logFoldersToCollect.Count == 0)
            {
                return;
            }

            foreach (var folder in logFoldersToCollect ?? Enumerable.Empty<Folder>())
            {
                // Each folder has its own try, so a failure in one folder is logged and the loop
                // moves on to the next.
                try
                {
                    // Prepare folder and determine output path
                    string outputPath = PrepareFolder(folder, tempOutputPath);
                    if (outputPath == null)
                    {
                        continue;
                    }

                    // A missing filter means every file.
                    string fileFilter = string.IsNullOrEmpty(folder.FileFilter) ? "*" : folder.FileFilter;

                    // Get files and process
                    var files = this.fileSystemWrapper.GetFiles(
                        folder.Path,
                        fileFilter,
                        System.IO.SearchOption.AllDirectories);

                    // Because the listing uses AllDirectories, files from nested folders are
                    // included and the strategy receives one flat array.
                    fileProcessingAction(files, outputPath);
                }
                catch (Exception e)
                {
                    this.logger.LogError(e, "Log File collection failed.");
                }
            }
        }

        private string PrepareFolder(Folder folderDetails, string tempOutputPath)
        {
            string outputPath = tempOutputPath;

            // Placeholder tokens in configured paths are replaced with fixed package family name
            // strings before any expansion.
            folderDetails.Path = folderDetails.Path.Replace("%%HubPackageFamilyName%%", "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4");
            folderDetails.Path = folderDetails.Path.Replace("%%HubWinUiPackageFamilyName%%", "LanvaRenLLC.EvviNoIntelligentHubWinUI_htcwkw4rx2gx4");

            // User paths are expanded here, after substitution; entries added for other profiles
            // pass through this expansion a second time.
            if (folderDetails.IsUserPath)
            {
                GetUserFolderPath(folderDetails);
            }

            // A missing folder is logged at information level and reported as null so the caller
            // skips it.
            if (!this.fileSystemWrapper.IsDirectoryExists(folderDetails.Path))
            {
                this.logger.LogInformation("{Path} folder does not exist.", folderDetails.Path);
                return null;
            }

            // User paths get a per-user subfolder of the output path, which keeps different
            // profiles' files apart.
            if (folderDetails.IsUserPath)
            {
                outputPath = GetUserTempOutputPath(folderDetails.Path, outputPath);
            }

            return outputPath;
        }

        private void CopyFilesWithTimeFilter(string[] files, string outputPath, DateTime startTime, DateTime endTime)
        {
            foreach (var file in files)
            {
                // The last write time, not the creation time, is compared, and both bounds are
                // inclusive.
                var fileCreationTime = this.fileSystemWrapper.GetLastWriteTime(file);
                if (fileCreationTime >= startTime && fileCreationTime <= endTime)
                {
                    CopyFile(file, outputPath);
                }
            }
        }

        private void CopyLatestFilesOnly(string[] files, string outputPath)
        {
            // Keyed by file category, each entry holds the path and write time of the newest file
            // seen so far for that category.
            var latestFiles = new Dictionary<string, (string FilePath, DateTime LastWriteTime)>();

            foreach (var file in files)
            {
                try
                {
                    var fileName = this.fileSystemWrapper.GetFileName(file) ?? file;
                    // The category is the part before the first hyphen, otherwise the name without
                    // its extension: Agent-1.log and Agent-2.log share Agent, while setup.log is
                    // setup.
                    var fileType = fileName.Contains('-') ? fileName.Substring(0, fileName.IndexOf('-')) : Path.GetFileNameWithoutExtension(fileName);
                    var lastWriteTime = this.fileSystemWrapper.GetLastWriteTime(file);

                    if (latestFiles.ContainsKey(fileType))
                    {
                        // Only a strictly newer file replaces the entry, so on equal write times
                        // the first file listed stays; keys compare case-sensitively.
                        if (lastWriteTime > latestFiles[fileType].LastWriteTime)
                        {
                            latestFiles[fileType] = (file, lastWriteTime);
                        }
                    }
                    else
                    {
                        latestFiles[fileType] = (file, lastWriteTime);
                    }
                }
                catch (Exception e)
                {
                    // A file whose name or time cannot be read is skipped without affecting the
                    // others.
                    this.logger.LogError(e, "Error processing file: {File}", file);
                }
            }

            // These copies run outside the per-file try, so any exception other than IOException
            // ends this folder's copying and is logged by ProcessLogFolders.
            foreach (var filePath in latestFiles.Select(kvp => kvp.Value.FilePath))
            {
                CopyFile(filePath, outputPath);
            }
        }

        private void CopyFile(string filePath, string outputPath)
        {
            try
            {
                var fileName = this.fileSystemWrapper.GetFileName(filePath) ?? filePath;
                // Only the file name is kept, so files from nested folders land flat in outputPath
                // and a later file with the same name overwrites an earlier copy.
                this.fileSystemWrapper.CopyFile(filePath, Path.Combine(outputPath, fileName), true);
            }
            catch (IOException exception)
            {
                // Only IOException is handled here; other exceptions propagate to the caller.
                this.logger.LogError(exception, "IO Exception occurred while copying file: {File}", filePath);
            }
        }

        /// <summary>
        /// Get all the user profiles and its appdata folder.
        /// </summary>
        /// <param name="logFoldersToCollect">List of log folders to collect.</param>
        /// <returns>List of log folders to collect.</returns>
        private IList<Folder> GetAllUserFoldersToCollect(IList<Folder> logFoldersToCollect)
        {
            try
            {
                var userProfiles = this.helper.GetAllUserProfiles();

                // ToList takes a snapshot of the user folders because the loop appends to the same
                // list; the appended entries are not visited by this loop.
                foreach (var folder in logFoldersToCollect.Where(x => x.IsUserPath).ToList())
                {
                    GetUserFolderPath(folder);
                    // Segment 2 is taken as the profile name, e.g. C:\Users\alice\AppData splits
                    // into C:, Users, alice and AppData.
                    var pathSegments = folder.Path.Split('\\');

                    foreach (var profile in userProfiles)
                    {
                        // The profile already in the path is skipped so the original folder is not
                        // added twice.
                        if (folder.Path.Split('\\')[2] == profile)
                        {
                            continue;
                        }

                        // The segment array is reused, and each profile overwrites index 2, e.g.
                        // giving C:\Users\bob\AppData.
                        pathSegments[2] = profile;
                        var path = string.Join(@"\", pathSegments);
                        // New entries keep IsUserPath, so PrepareFolder expands them again and
                        // gives each one its own userlogs folder.
                        logFoldersToCollect.Add(new Folder() { Path = path, IsUserPath = folder.IsUserPath, LogLevel = folder.LogLevel, FileFilter = folder.FileFilter });
                    }
                }

                // The list returned is the caller's own list, now including the added entries.
                return logFoldersToCollect;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to get all user AppData folders.");
                // On failure the list comes back with whatever entries were added before the
                // error.
                return logFoldersToCollect;
            }
        }

        /// <summary>
        /// Get user temp output path.
        /// </summary>
        /// <param name="userFolderPath">User folder path.</param>
        /// <param name="tempOutputPath">Temp output path.</param>
        /// <returns>User temp output path.</returns>
        private string GetUserTempOutputPath(string userFolderPath, string tempOutputPath)
        {
            try
            {
                // A path with fewer than three segments has no user name segment, so the shared
                // output folder is used.
                if (userFolderPath.Split('\\').Length <= 2)
                {
                    return tempOutputPath;
                }

                var userName = userFolderPath.Split('\\')[2];
                var userTempOutputPath = Path.Combine(tempOutputPath, "userlogs_" + userName);

                if (!string.IsNullOrEmpty(userTempOutputPath)
                    && !this.fileSystemWrapper.IsDirectoryExists(userTempOutputPath))
                {
                    this.fileSystemWrapper.CreateDirectory(userTempOutputPath);
                }

                return userTempOutputPath;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to get user log temp folder.");
                // On failure the shared output folder is returned, so the caller still copies
                // into the package folder.
                return tempOutputPath;
            }
        }

        /// <summary>
        /// Get user folder path.
        /// </summary>
        /// <param name="folderDetails">Folder details.</param>
        private void GetUserFolderPath(Folder folderDetails)
        {
            try
            {
                // ExpandEnvironmentVariables uses this process's environment, so in system context
                // the expansion is delegated over IPC with an ExpandedPath request that carries
                // the path.
                if (this.helper.IsSystemContext)
                {
                    var result = this.ipcHelper.DelegateToIpc(new IpcEntity
                    {
                        IpcTypes = IpcTypes.CustomObject,
                        RequestObject = new IpcCustomObject
                        {
                            CustomObjectDetails = new[] { "ExpandedPath", folderDetails.Path },
                        },
                    });

                    // The IPC response, converted to text, becomes the folder path.
                    folderDetails.Path = Convert.ToString(result?.Response);
                }
                else
                {
                    // A path such as %LOCALAPPDATA%\Logs expands against the current user's
                    // environment.
                    folderDetails.Path = Environment.ExpandEnvironmentVariables(folderDetails.Path);
                }
            }
            catch (Exception exception)
            {
                // On failure the path keeps the value it had before the call.
                this.logger.LogError(exception, "Failed to Get User folder path.");
            }
        }
    }
}
