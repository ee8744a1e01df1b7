/*
 * Runs file and folder operations so that callers get a bool back and failures are logged rather
 * than thrown. Deletion, creation and move requests on paths whose root is a network drive are
 * refused with false. Component deletion is recursive: DeleteFolderComponent deletes a folder's
 * files through DeleteFileComponent, then its subfolders through itself, then the now-empty
 * folder. With renameFirst, each file is moved into the temp folder and scheduled for deletion at
 * reboot through MoveFileEx, so the original folder can be emptied. The check helpers Exists and
 * IsNetworkPath log and rethrow, while the others turn exceptions into false.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// Wrapper class for System.IO.IO that reduces the boilerplate for try/catch error/exception handling and logging.
    /// </summary>
    public static class SysIO
    {
        public static bool CheckLockingProcess { get; set; } = true;

        /// <summary>
        /// Retries the delete until it succeeds, the file is gone, or the time since the first
        /// attempt exceeds timeout milliseconds, which then returns false.
        /// </summary>
        public static async Task<bool> DeleteFileAsync(string path, int timeout = 0)
        {
            try
            {
                // Network files are never deleted; false is returned without trying.
                if (IsNetworkPath(path))
                {
                    return false;
                }

                DateTime started = DateTime.UtcNow;

                while (true)
                {
                    DateTime now = DateTime.UtcNow;

                    // A file that is already absent counts as deleted, both before an attempt and
                    // when the delete itself reports it missing.
                    if (!File.Exists(path))
                    {
                        Logger.TraceSource.Information($"Returning success due to file not found. \"{path}\".");
                        return true;
                    }

                    try
                    {
                        File.Delete(path);
                        Logger.TraceSource.Information($"File deleted successfully \"{path}\".");
                        return true;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        Logger.TraceSource.Error($"UnauthorizedAccessException \"{path}\".");
                    }
                    catch (FileNotFoundException)
                    {
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceSource.Error($"\"{path}\": {ex}");
                    }

                    // The elapsed time is taken before each attempt, so with timeout 100 an
                    // attempt starting 120 ms after the first is the last one.
                    if ((now - started).TotalMilliseconds > timeout)
                    {
                        break;
                    }

                    await Task.Delay(20).SuppressContextFlow();

                    // Try to remove read-only flags as well.
                    try
                    {
                        // Clearing attributes after the pause lets the next attempt remove a
                        // read-only file; an error here other than file-not-found ends the loop
                        // through the outer catch.
                        File.SetAttributes(path, FileAttributes.Normal);
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
            }

            Logger.TraceSource.Warning($"Failed to delete file \"{path}\". %!WINERROR!");
            return false;
        }

        public static bool Exists(string path)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                // An attributes value of -1 is taken as not existing; any exception is logged and
                // rethrown to the caller.
                return fileInfo.Attributes == (FileAttributes)(-1) ? false : true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Removes whatever is at the path, file or folder, with folders deleted recursively; an
        /// absent path still returns true.
        /// </summary>
        public static bool Delete(string path)
        {
            try
            {
                if (IsNetworkPath(path))
                {
                    return false;
                }

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"{path} {e}");
                return false;
            }
        }

        /// <summary>
        /// stream is null whenever false is returned, including the network-path case; on success
        /// the caller owns the open stream.
        /// </summary>
        public static bool CreateFile(string path, out FileStream stream, int bufferSize = 4096, FileOptions options = FileOptions.None, FileAttributes attributes = FileAttributes.Normal)
        {
            stream = null;
            try
            {
                if (IsNetworkPath(path))
                {
                    return false;
                }

                stream = File.Create(path, bufferSize, options);
                // Attributes are only set when they differ from Normal, which is what File.Create
                // already gives.
                if (attributes != FileAttributes.Normal)
                {
                    File.SetAttributes(path, attributes);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"{path} {e}");
                return false;
            }
        }

        public static bool IsNetworkPath(string path)
        {
            try
            {
                // A null or rootless path makes DriveInfo throw; the exception is logged and
                // rethrown, so callers' catch blocks turn it into false.
                DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(path));
                return driveInfo.DriveType == DriveType.Network;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                throw;
            }
        }

        public static bool IsInvalidPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // Null or empty input counts as invalid, as does any character in the platform's
                // invalid set.
                return path.Any(c => Path.GetInvalidPathChars().Contains(c));
            }

            return true;
        }

        public static bool IsInvalidFileName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name.Any(c => Path.GetInvalidFileNameChars().Contains(c));
            }

            return true;
        }

        /// <summary>
        /// Returns only the result of removing the folder itself; a file or subfolder that could
        /// not be removed shows up as that final non-recursive delete failing.
        /// </summary>
        public static bool DeleteFolderComponent(string folder, bool renameFirst = false)
        {
            Logger.TraceSource.Information($"Deleting component folder: {folder}");
            try
            {
                if (!Directory.Exists(folder))
                {
                    Logger.TraceSource.Information($"Folder not found. Ignoring: {folder}");
                    return true;
                }

                // Files go first and subfolders second so the last call finds an empty folder.
                DeleteFiles(folder, renameFirst);
                DeleteFolders(folder, renameFirst);
                return DeleteFolder(folder);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Failed to delete folder \"{folder}\". Exception: {e}");
            }

            return false;
        }

        public static bool DeleteFileComponent(string file, bool renameFirst = false)
        {
            Logger.TraceSource.Information($"Deleting \"{file}\" component.");
            try
            {
                if (!File.Exists(file))
                {
                    Logger.TraceSource.Information($"File not found. Ignoring: {file}");
                    return true;
                }

                // With renameFirst, the file leaves its folder at once and is deleted at the next
                // reboot.
                if (renameFirst)
                {
                    // Rename first then mark for future delete
                    string tempPath = Path.Combine(Path.GetTempPath(), $"AwSfd_{Path.GetFileNameWithoutExtension(Path.GetRandomFileName())}.tmp");
                    // A random name such as abc12345.xyz becomes AwSfd_abc12345.tmp in the temp
                    // folder.
                    if (!MoveFile(file, tempPath))
                    {
                        return false;
                    }

                    Logger.TraceSource.Information($"Component \"{file}\" renamed to \"{tempPath}\" and marking for deletion.");
                    // A null destination with the delay-until-reboot flag asks Windows to delete
                    // the file at the next restart rather than move it.
                    if (!MoveFile(tempPath, null, Kernel32.MOVEFILE_DELAY_UNTIL_REBOOT))
                    {
                        Logger.TraceSource.Warning($"Failed to mark file for deletion. LastError: {Marshal.GetLastWin32Error()}");
                        return false;
                    }
                }
                else
                {
                    // Without renaming, the file is deleted immediately and the result of that
                    // single attempt is returned.
                    return DeleteFile(file);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Failed to delete file \"{file}\". Exception: {e}");
            }

            return false;
        }

        /// <summary>
        /// Treats a missing file as already deleted; failures are logged at warning level and give
        /// false.
        /// </summary>
        private static bool DeleteFile(string file)
        {
            try
            {
                if (!File.Exists(file))
                {
                    return true;
                }

                File.Delete(file);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Warning($"Failed to delete \"{file}\". Exception: {e.Message}");
            }

            return false;
        }

        private static bool DeleteFolder(string folder)
        {
            try
            {
                if (!Directory.Exists(folder))
                {
                    return true;
                }

                // Non-recursive delete succeeds only on an empty folder, which is why contents are
                // removed beforehand.
                Directory.Delete(folder);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Warning($"Failed to delete \"{folder}\". Exception: {e.Message}");
            }

            return false;
        }

        /// <summary>
        /// Moves through the managed API and confirms the result by checking that the destination
        /// exists afterwards.
        /// </summary>
        private static bool MoveFile(string source, string destination)
        {
            try
            {
                Logger.TraceSource.Information($"Moving file, source: \"{source}\", destination: \"{destination}\"");
                if (!File.Exists(source))
                {
                    Logger.TraceSource.Warning($"Failed to move file: File not found, source: \"{source}\"");
                    return false;
                }

                // An existing destination file makes File.Move throw, which the catch turns into
                // false.
                File.Move(source, destination);

                if (!File.Exists(destination))
                {
                    Logger.TraceSource.Warning($"Failed to move file. Operation failed. source: \"{source}\", destination: \"{destination}\"");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Failed to move \"{source}\". Exception: {e.Message}");
            }

            return false;
        }

        /// <summary>
        /// Calls MoveFileEx directly so Windows flags can be passed; on failure the last Win32
        /// error is logged.
        /// </summary>
        private static bool MoveFile(string source, string destination, uint flags)
        {
            try
            {
                if (!Kernel32.MoveFileEx(source, destination, flags))
                {
                    Logger.TraceSource.Warning($"Failed to move file: LastError: {Marshal.GetLastWin32Error()}, source: \"{source}\", destination: \"{destination}\"");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Failed to move \"{source}\". Exception: {e.Message}");
            }

            return false;
        }

        /// <summary>
        /// Each file is handled by DeleteFileComponent, whose result is not checked; only a failure
        /// to list the folder is logged here.
        /// </summary>
        private static void DeleteFiles(string folder, bool renameFirst = false)
        {
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    DeleteFileComponent(file, renameFirst);
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Warning($"Failed to get file in folder folder \"{folder}\". Exception: {e}");
            }
        }

        /// <summary>
        /// Recurses into each subfolder through DeleteFolderComponent, so nesting depth sets the
        /// recursion depth.
        /// </summary>
        private static void DeleteFolders(string folder, bool renameFirst = false)
        {
            try
            {
                foreach (string file in Directory.GetDirectories(folder))
                {
                    DeleteFolderComponent(file, renameFirst);
                }
            }
            catch (Exception e)
            {
                Logger.TraceSource.Warning($"Failed to delete folder \"{folder}\". Exception: {e}");
            }
        }
    }
}
