/*
 * Manages cache folders under an app-data system cache root, one folder per manifest id. It
 * creates the root and the per-id folders with access control and resolves a shorter symbolic-link
 * path for the root. It also measures a folder's size, checks files against the content manifest
 * and deletes bad ones, unzips entries marked for decompression, lists entries still to fetch, and
 * clears extracted output. GetCacheRoot is the base step: GetCache builds each per-id path from
 * it, and most public methods start with GetCache and then load the manifest from the deployment
 * object cache. Size counting and sanitizing share one stack-based walker that passes a context
 * value through a callback for every file and directory. Most methods report failure with a false
 * or -1 result plus a log entry rather than by throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Converters;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Deployment.Cache
{
    /// <summary>
    /// Holds no cache state of its own: every call works out paths again from the app-data folder
    /// and rereads the manifest, so calls can come in any order once the root exists.
    /// </summary>
    public class CacheUtility : ICacheUtility
    {
        private readonly IDeploymentObjectCache deploymentObjectCache;
        private readonly IAccessControl accessControl;
        private readonly IAppDataFolder appDataFolder;
        private readonly IKernel32 kernel32Wrapper;
        private readonly FeatureFlags featureFlags;

        /// <summary>
        /// Stores the collaborators as given, with no null checks, so a null dependency only shows
        /// up when a member first uses it.
        /// </summary>
        public CacheUtility(IDeploymentObjectCache deploymentObjectCache, IAccessControl accessControl, IAppDataFolder appDataFolder, IKernel32 kernel32Wrapper, FeatureFlags featureFlags)
        {
            this.deploymentObjectCache = deploymentObjectCache;
            this.accessControl = accessControl;
            this.appDataFolder = appDataFolder;
            this.kernel32Wrapper = kernel32Wrapper;
            this.featureFlags = featureFlags;
        }

        /// <summary>
        /// Returns the cache root. It prefers the short symbolic-link path, and falls back to the
        /// full system path when the link exists but cannot be accessed. The full path is assigned
        /// first, so even the fallback return yields a usable root. With create false, EnsureFolder
        /// is asked only to check, not to make the folder. The stopwatch is stopped in finally, so
        /// the timing is logged on every return path, including the false ones.
        /// </summary>
        public bool GetCacheRoot(bool create, out string cacheRoot)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                cacheRoot = this.appDataFolder.GetPath(SfdConstants.Folder.SystemCache);
                var cacheRootSymLink = this.appDataFolder.GetPath(SfdConstants.Folder.Cache);
                Logger.TraceSource.Information($"Calling EnsureFolder ({create}): {cacheRoot}");
                if (this.appDataFolder.EnsureFolder(cacheRoot, create) == false)
                {
                    Logger.TraceSource.Error($"EnsureFolder({cacheRoot}, create: {create}) failed!");
                    return false;
                }

                Logger.TraceSource.Information($"Cache root path: {cacheRoot}");

                // A FileInfo is used only to read attributes; an attribute value of -1 is taken to
                // mean nothing exists at the link path yet.
                var symLinkInfo = new FileInfo(cacheRootSymLink);
                if (((int)symLinkInfo.Attributes) == -1)
                {
                    // The link is created as a directory link pointing at the full root. A failed
                    // link makes the whole call return false, even though the full root was
                    // already ensured.
                    if(this.kernel32Wrapper.CreateSymbolicLink(cacheRootSymLink, cacheRoot, SymbolicLinkFlags.Directory) == false)
                    {
                        Logger.TraceSource.Warning($"CreateSymbolicLink ({cacheRootSymLink}) failed! Error: {Marshal.GetLastWin32Error()}");
                        return false;
                    }
                }

                // The link path is ensured even when it was just created, so a link left over from
                // an earlier run is checked the same way as a new one.
                if (this.appDataFolder.EnsureFolder(cacheRootSymLink, create) == false)
                {
                    Logger.TraceSource.Error($"EnsureFolder({cacheRootSymLink}) failed!");
                    return false;
                }

                if (this.appDataFolder.TryFolderAccess(cacheRootSymLink) == false)
                {
                    Logger.TraceSource.Warning($"Unable to access symbolic link ({cacheRootSymLink}), fall back to full path '{cacheRoot}'!");
                    return true;
                }

                Logger.TraceSource.Information($"Return short path '{cacheRootSymLink}' as cache root.");
                cacheRoot = cacheRootSymLink;
                return true;
            }
            finally
            {
                stopwatch.Stop();
                Logger.TraceSource.Information($"GetCacheRoot done in {stopwatch.Elapsed.TotalSeconds:0.###} seconds.");
            }
        }

        /// <summary>
        /// Ensures the root exists and reports whether this call created it. created stays false on
        /// the existing-folder path and on every failure. The returned cacheRoot may be the
        /// symbolic-link path rather than the full path read at the start.
        /// </summary>
        public bool CreateCacheRoot(out string cacheRoot, out bool created)
        {
            created = false;
            cacheRoot = this.appDataFolder.GetPath(SfdConstants.Folder.SystemCache);
            try
            {
                // The && short-circuits: when the full path is missing, GetCacheRoot is not called
                // here, and the else branch creates the root instead. If the folder exists but
                // GetCacheRoot fails, control also falls to the else branch, which tries once more
                // with create true.
                if (Directory.Exists(cacheRoot) && GetCacheRoot(true, out cacheRoot))
                {
                    // change ACLs on existing folder
                    Logger.TraceSource.Information($"Cache root already exists, setting ACLs.");

                    // The ACLs are applied to whichever path GetCacheRoot returned, which may be
                    // the link rather than the full folder.
                    var success = this.accessControl.SetDirectorySecurity(
                        new DirectoryInfo(cacheRoot),
                        null,
                        true,
                        false);

                    if (!success)
                    {
                        throw new InvalidOperationException($"Unable to set security information on cache root, error.");
                    }

                    Logger.TraceSource.Information($"Set ACLs done.");
                }
                else
                {
                    if (!GetCacheRoot(true, out cacheRoot))
                    {
                        throw new InvalidOperationException($"Failed to create cache root, error.");
                    }

                    created = true;
                    Logger.TraceSource.Information($"Created cache root: {cacheRoot}");
                }
            }
            catch (Exception ex)
            {
                // Both thrown failures end here, so callers only ever see false with a null
                // cacheRoot, never an exception.
                Logger.TraceSource.Error(ex);
                cacheRoot = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the per-id path without creating the root or checking that the folder exists;
        /// callers do their own Directory.Exists test. For example, root R and an id give R joined
        /// with cmId.AsString(false).
        /// </summary>
        public bool GetCache(Guid cmId, out string path)
        {
            if (this.GetCacheRoot(false, out var cacheRoot) == false)
            {
                Logger.TraceSource.Error($"GetCacheRoot failed for full path!");
                path = null;
                return false;
            }

            path = Path.Combine(cacheRoot, cmId.AsString(false));
            return true;
        }

        /// <summary>
        /// Prepares one per-id folder for the given SID. It first creates or repairs the root, then
        /// either resets the ACLs on an existing folder or creates the folder and sets them.
        /// created is true only when the folder was newly made and its security was applied.
        /// </summary>
        public bool CreateCache(Guid cmId, SecurityIdentifier sid, out bool created)
        {
            Logger.TraceSource.Information($"Creating cache. cmId: {cmId} sid: {sid}");
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            created = false;
            try
            {
                if (this.CreateCacheRoot(out var cacheRoot, out var _) == false)
                {
                    Logger.TraceSource.Error($"CreateCacheRoot failed");
                    return false;
                }

                // GetCache calls GetCacheRoot a second time, with create false, so the path is
                // rebuilt from the root that was just ensured.
                if (this.GetCache(cmId, out string path) == false)
                {
                    Logger.TraceSource.Error($"GetCache({cmId}) failed.");
                    return false;
                }

                if (Directory.Exists(path))
                {
                    Logger.TraceSource.Information($"Cache already exists, resetting ACLs. cmId: {cmId}");
                    if (!this.accessControl.ResetDirectorySecurity(
                        new DirectoryInfo(path),
                        sid,
                        false))
                    {
                        Logger.TraceSource.Error($"Unable to reset security information on cache, error.");
                        return false;
                    }
                }
                else
                {
                    // The folder is created before its security is set. If setting the security
                    // fails, the empty folder stays on disk while the method returns false with
                    // created still false.
                    if (!this.accessControl.SetDirectorySecurity(
                        Directory.CreateDirectory(path),
                        sid,
                        false))
                    {
                        Logger.TraceSource.Error($"Unable to set security information on cache, error.");
                        return false;
                    }
                    created = true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
            finally
            {
                stopwatch.Stop();
                Logger.TraceSource.Information($"CreateCache done in {stopwatch.Elapsed.TotalSeconds:0.###} seconds.");
            }

            return true;
        }

        /// <summary>
        /// Deletes the folder and everything in it. A missing folder, or a root that cannot be
        /// resolved, counts as success, so calling it again is harmless. Only a thrown error, such
        /// as a locked file, returns false.
        /// </summary>
        public bool RemoveCache(Guid cmId)
        {
            Logger.TraceSource.Information($"Removing cache. cmId: {cmId}");
            try
            {
                if (this.GetCache(cmId, out var path) == false ||
                    Directory.Exists(path) == false)
                {
                    Logger.TraceSource.Warning($"Cache root folder does not exist.");
                    return true;
                }

                Directory.Delete(path, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Unlike RemoveCache, a missing folder is treated as failure here, because there is
        /// nothing to apply permissions to.
        /// </summary>
        public bool SetBasicPermissionsForCache(Guid cmId)
        {
            Logger.TraceSource.Information($"Setting basic permission to cache. cmId: {cmId}");

            try
            {
                if (!this.GetCache(cmId, out var path) ||
                    !Directory.Exists(path))
                {
                    Logger.TraceSource.Warning($"Cache folder does not exist.");
                    return false;
                }

                return this.accessControl.SetDirectorySecurity(new DirectoryInfo(path), null, true, true);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Adds up the bytes of every file under the per-id folder. It returns -1 when the folder
        /// cannot be resolved or is missing, and also when any directory in the tree could not be
        /// listed, so a partial total is never returned.
        /// </summary>
        public async Task<long> GetCacheSizeAsync(Guid cmId)
        {
            if (this.GetCache(cmId, out var cacheDir) == false)
            {
                Logger.TraceSource.Error($"GetCache({cmId}) failed");
                return -1;
            }

            // The seed 0L fixes T as long, so the running total is passed from callback to
            // callback through each return value.
            var (success, size) = await WalkDirectoryTreeAsync(
                cacheDir,
                0L,
                OnCountSize
            ).SuppressContextFlow();

            return success ? size : -1;
        }

        /// <summary>
        /// Walks the per-id folder and deletes every file the manifest does not accept. Empty
        /// directories left behind by those deletions are removed too. With validateContent false,
        /// files are only checked for presence in the manifest, and their size and hash are
        /// ignored. The result is true only if the walk listed every directory and no deletion
        /// failed.
        /// </summary>
        public async Task<bool> SanitizeCacheAsync(Guid cmId, bool validateContent)
        {
            if (this.GetCache(cmId, out var cacheDir) == false)
            {
                Logger.TraceSource.Error($"GetCache({cmId}) failed");
                return false;
            }

            // BasePathLength is the length of the folder path, so the callback can cut each full
            // path down to a path relative to the folder.
            var context = new CacheValidationContext
            {
                BasePathLength = cacheDir.Length,
                ValidateSize = validateContent,
                ValidateSHA256 = validateContent
            };

            if (this.deploymentObjectCache.GetContentManifest(cmId, out var contentManifest) == false)
            {
                Logger.TraceSource.Error($"GetContentManifest({cmId}) failed");
                return false;
            }
                
            context.ContentManifest = contentManifest;

            // The walker returns the context it threaded through, and it is read back so the
            // failure counts from the callbacks are seen here.
            bool success;
            (success, context) = await WalkDirectoryTreeAsync(
                cacheDir,
                context,
                OnValidateCache
            ).SuppressContextFlow();

            if (success == false)
            {
                Logger.TraceSource.Error($"WalkDirectoryTree failed");
                return false;
            }

            if (context.FailedDeletions > 0)
            {
                Logger.TraceSource.Error($"Failed to delete {context.FailedDeletions} files");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack on a worker thread. For each directory
        /// it pushes the subdirectories, passes each file to func, then passes the directory
        /// itself. Because subdirectories are pushed and handled later, a directory's own callback
        /// runs after its direct files but before anything in its subdirectories. The boolean is
        /// false if any listing or callback threw; the walk still goes on with the remaining
        /// directories.
        /// </summary>
        private static async Task<(bool, T)> WalkDirectoryTreeAsync<T>(string cacheDir, T context, Func<FileSystemInfo, T, T> func)
        {
            // A missing start folder returns false with the context untouched, and the callback
            // never runs.
            if (Directory.Exists(cacheDir) == false)
            {
                Logger.TraceSource.Error($"cacheDir {cacheDir} does not exists!");
                return (false, context);
            }

            return await Task.Run(() =>
            {
                var walkTreeFailed = false;
                var dirs = new System.Collections.Generic.Stack<DirectoryInfo>();
                dirs.Push(new DirectoryInfo(cacheDir));

                while (dirs.Count > 0)
                {
                    var currentDir = dirs.Pop();
                    try
                    {
                        foreach (var subDir in currentDir.GetDirectories())
                        {
                            dirs.Push(subDir);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceSource.Error(ex);
                        walkTreeFailed = true;
                        // When subdirectories cannot be listed, that directory's files and its own
                        // callback are skipped as well, since the walk moves on to the next entry
                        // on the stack.
                        continue;
                    }

                    try
                    {
                        foreach (var file in currentDir.GetFiles())
                        {
                            context = func(file, context);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here, from listing files or from func, skips the rest of
                        // this directory's files, but the directory callback below still runs.
                        Logger.TraceSource.Error(ex);
                        walkTreeFailed = true;
                    }

                    context = func(currentDir, context);
                }

                return (!walkTreeFailed, context);
            }
            ).SuppressContextFlow();
        }

        /// <summary>
        /// Directories add nothing. For example, files of 10 and 20 bytes in nested folders give 0
        /// + 10 + 20 = 30.
        /// </summary>
        private static long OnCountSize(FileSystemInfo info, long size)
        {
            if (info.Attributes.HasFlag(FileAttributes.Directory))
            {
                return size;
            }

            return size + (info as FileInfo).Length;
        }

        /// <summary>
        /// Checks one entry against the manifest. For files, it deletes any that are not listed or
        /// fail the size or hash check. For directories, it deletes the directory only if a file in
        /// it was deleted, no valid file was counted in it, and it is empty at that moment.
        /// Deletion failures are counted in FailedDeletions instead of being thrown.
        /// </summary>
        private CacheValidationContext OnValidateCache(FileSystemInfo info, CacheValidationContext context)
        {
            var path = info.FullName;
            // With a folder path "D:\c\x" (6 characters), the file "D:\c\x\sub\a.bin" becomes
            // "sub\a.bin". The start folder itself becomes an empty string and is skipped below.
            var workingPath = path?.Substring(context.BasePathLength).Trim(Path.DirectorySeparatorChar);
            if (string.IsNullOrEmpty(workingPath))
            {
                return context;
            }

            if (info.Attributes.HasFlag(FileAttributes.Directory))
            {
                // A directory has a map entry only after one of its direct files was deleted
                // (count left at 0) or counted valid. A directory that never held a rejected file
                // is therefore kept even when it is empty.
                if (context.ValidFilesInDirMap.TryGetValue(workingPath, out var validFilesInDir) &&
                    validFilesInDir == 0)
                {
                    try
                    {
                        // The emptiness check is still needed because the walker has not yet
                        // visited this directory's subdirectories, and a directory that still has
                        // entries must not be deleted without recursion.
                        if (!Directory.EnumerateFileSystemEntries(path).Any())
                        {
                            Directory.Delete(path, false);
                            Logger.TraceSource.Information($"Removed directory '{path}'");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceSource.Error($"Failed removing directory '{path}'. {ex}");
                        ++context.FailedDeletions;
                    }
                }

                return context;
            }

            var valid = true;

            if (context.ContentManifest.GetContent(workingPath, out var content))
            {
                // When the manifest's size text cannot be parsed, the file is kept but is not
                // counted as valid in its directory.
                if (!long.TryParse(content.FileSize, out var expectedSize))
                {
                    Logger.TraceSource.Error($"content.FileSize parse failed ('{path}': {content.FileSize})");
                    return context;
                }
                Logger.TraceSource.Information($"File: {path}, FileSize: {expectedSize}");

                // An expected size of 0 turns the size check off for that entry rather than
                // requiring an empty file.
                if (context.ValidateSize && expectedSize != 0)
                {
                    var actualSize = (info as FileInfo).Length;
                    if (expectedSize != actualSize)
                    {
                        Logger.TraceSource.Information($"File '{path}' size mismatch (expected {expectedSize}, found {actualSize}");
                        valid = false;
                    }
                }

                if (context.ValidateSHA256)
                {
                    // As with the size, a hash that cannot be parsed leaves the file in place and
                    // uncounted. The hash is still computed after a size mismatch when validation
                    // is on.
                    if (!ByteConverter.FromHexString(content.SHA256, out var expectedSHA256))
                    {
                        Logger.TraceSource.Error($"content.SHA256 parse failed ('{path}': {content.SHA256})");
                        return context;
                    }

                    if (!Crypto.VerifyFileSHA256(path, expectedSHA256))
                    {
                        Logger.TraceSource.Error($"File '{path}' SHA256 mismatch");
                        valid = false;
                    }
                }
            }
            else
            {
                // Any file the manifest does not list is treated as invalid and is deleted.
                valid = false;
            }

            if (!valid)
            {
                try
                {
                    File.Delete(path);
                    Logger.TraceSource.Information($"Removed file '{path}'");
                    // A deleted file's directory gets a map entry, keeping any count it already
                    // has and starting at 0 if it had none. That is what lets the directory
                    // callback consider removing it. Files directly in the start folder have an
                    // empty directory name and get no entry.
                    var deletedDir = Path.GetDirectoryName(workingPath);
                    if (!string.IsNullOrEmpty(deletedDir))
                    {
                        context.ValidFilesInDirMap.TryGetValue(deletedDir, out var validCount);
                        context.ValidFilesInDirMap[deletedDir] = validCount;
                    }
                }
                catch (Exception ex)
                {
                    context.FailedDeletions++;
                    Logger.TraceSource.Error($"Failed removing file '{path}' {ex}");
                }
            }
            else
            {
                var workingDir = Path.GetDirectoryName(workingPath);
                if (!string.IsNullOrEmpty(workingDir))
                {
                    context.ValidFilesInDirMap.TryGetValue(workingDir, out var validFilesInDir);
                    // For example, two valid files in "sub" leave ValidFilesInDirMap["sub"] at 2,
                    // which keeps "sub" from being removed even if other files in it were deleted.
                    context.ValidFilesInDirMap[workingDir] = validFilesInDir + 1;
                }
            }
            return context;
        }

        /// <summary>
        /// Applies each manifest entry's transform in manifest order. Entries with an empty
        /// transform are skipped, and only DecompressZip (any case) is accepted. The first missing
        /// file, directory, unknown transform or failed unzip returns false at once, and archives
        /// unzipped earlier in the loop stay extracted. A manifest with no contents returns true
        /// without touching the disk.
        /// </summary>
        public async Task<bool> TransformCacheAsync(Guid cmId)
        {
            if (this.GetCache(cmId, out var cacheDir) == false)
            {
                return false;
            }

            Logger.TraceSource.Information($"CMID: {cmId} Enter");
            if (this.deploymentObjectCache.GetContentManifest(cmId, out var cm) == false)
            {
                Logger.TraceSource.Error($"GetContentManifest {cmId} failed");
                return false;
            }

            if (cm.Contents == null || cm.Contents.Length == 0)
            {
                return true;
            }

            foreach (var content in cm.Contents)
            {
                var workingPath = content.LocalName;
                var fileName = Path.Combine(cacheDir, workingPath);
                var processingInstruction = content.Transform;

                if (string.IsNullOrEmpty(processingInstruction))
                {
                    // nothing to do
                    Logger.TraceSource.Information($"Skipping tranform for file: {fileName}");
                    continue;
                }

                FileAttributes fileAttributes;
                try
                {
                    // GetAttributes throws when the file is missing, so a listed archive that was
                    // never downloaded fails the whole transform.
                    fileAttributes = File.GetAttributes(fileName);
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error($"GetFileAttributes failed for file: {fileName}. {ex}");
                    return false;
                }

                if (fileAttributes.HasFlag(FileAttributes.Directory))
                {
                    // not a file
                    Logger.TraceSource.Error($"GetFileAttributes returned directory attribute for file: {fileName}");
                    return false;
                }
                if (!string.Equals(processingInstruction, "DecompressZip", StringComparison.OrdinalIgnoreCase))
                {
                    // invalid processing instruction
                    Logger.TraceSource.Error($"Unsupported transform method: {processingInstruction}, for file: {fileName}");
                    return false;
                }

                // unzip file in place (in same directory as the zip file, contents become siblings of zip file)
                Logger.TraceSource.Information($"CMID: {cmId} - Unzipping file: {fileName}");
                // Extraction runs on a worker thread, and each archive finishes before the next
                // entry is looked at.
                if (!await Task.Run(() => this.UnzipFile(fileName)).SuppressContextFlow())
                {
                    Logger.TraceSource.Error($"UnzipFile {fileName} failed");
                    return false;
                }
                Logger.TraceSource.Information($"UnzipFile {fileName} succeeded");
            }
            return true;
        }

        /// <summary>
        /// Extracts the archive into the directory that holds it, reading entry names with code
        /// page 437 and calling ExtractToDirectory with OverwriteMode.Never. A missing file returns
        /// false before any open, and any exception while opening or extracting is logged and
        /// returns false.
        /// </summary>
        public bool UnzipFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                Logger.TraceSource.Error($"File {fileName} does not exists!");
                return false;
            }

            try
            {
                var extractPath = Path.GetDirectoryName(fileName);
                using (var stream = File.OpenRead(fileName))
                {
                    using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, false, System.Text.Encoding.GetEncoding(437)))
                    {
                        archive.ExtractToDirectory(extractPath, OverwriteMode.Never);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Uses every content type except TargetedSystemUpdate, by inverting that single flag into
        /// a mask.
        /// </summary>
        public bool GetDeltaCache(Guid cmId, out System.Collections.Generic.IEnumerable<ContentManifestContent> deltaContents)
        {
            return GetDeltaCache(cmId, ~ContentManifestContentTypes.TargetedSystemUpdate, out deltaContents);
        }

        /// <summary>
        /// Lists manifest entries whose local file is missing or marked Temporary, meaning content
        /// still to fetch. An entry is skipped only when its type can be determined and shares no
        /// flag with contetTypes; entries of unknown type are always considered. Any entry with an
        /// empty LocalName, or any file-system error, fails the whole call and leaves deltaContents
        /// null.
        /// </summary>
        public bool GetDeltaCache(Guid cmId, ContentManifestContentTypes contetTypes, out System.Collections.Generic.IEnumerable<ContentManifestContent> deltaContents)
        {
            // For auto update only baseline and side loaded types are taken into considerstion.
            deltaContents = null;

            if (GetCache(cmId, out var cacheDir) == false)
            {
                Logger.TraceSource.Error($"GetCache({cmId}) failed!");
                return false;
            }

            if (deploymentObjectCache.GetContentManifest(cmId, out var contentManifest) == false)
            {
                Logger.TraceSource.Error($"GetContentManifest({cmId}) failed!");
                return false;
            }

            var list = new System.Collections.Generic.List<ContentManifestContent>();
            foreach (var content in contentManifest.Contents)
            {
                if (content.GetContentType(contentManifest, out var type) && (type & contetTypes) == ContentManifestContentTypes.None)
                {
                    Logger.TraceSource.Information($"Skipping unspecified content '{content.LocalName}'");
                    continue;
                }

                if (string.IsNullOrEmpty(content.LocalName))
                {
                    Logger.TraceSource.Error($"{cmId} - Invalid ContentManifestContent(LocalName).");
                    return false;
                }
                try
                {
                    var localFile = Path.Combine(cacheDir, content.LocalName);
                    // The attribute test uses ==, so it matches only when Temporary is the sole
                    // attribute set on the file.
                    if (File.Exists(localFile) == false || File.GetAttributes(localFile) == FileAttributes.Temporary)
                    {
                        list.Add(content);
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    return false;
                }
            }

            // The list is assigned only after every entry was checked, so callers never see a
            // partial result on failure.
            deltaContents = list;
            return true;
        }
        
        /// <summary>
        /// Cleans up after decompression: it keeps the top-level files whose names match a manifest
        /// LocalName and removes everything else in the per-id folder. It does nothing when the
        /// feature flag is on, when the manifest cannot be loaded, or when no entry has a
        /// DecompressZip transform. It returns nothing, so failures are visible only in the log.
        /// </summary>
        public void DeleteExtractedContentsFromCache(Guid cmId)
        {
            if (this.featureFlags.IsFeatureEnabled("Feature.DisableExtractedContentsCleanup"))
            {
                Logger.TraceSource.Information("Feature flag DisableExtractedContentsCleanup is enabled, skipping deletion of extracted contents.");
                return; // Skip logic
            }

            if (this.deploymentObjectCache.GetContentManifest(cmId, out var contentManifest) == false)
            {
                Logger.TraceSource.Error($"GetContentManifest({cmId}) failed!");
                return;
            }

            if (!contentManifest.Contents.Any(x => x.Transform != null && x.Transform.Equals("DecompressZip", StringComparison.InvariantCultureIgnoreCase)))
            {
                Logger.TraceSource.Information("Not a zip file, no need to delete extracted contents.");
                return;
            }
            // There are zip files to delete
            if (GetCache(cmId, out var cacheDir) == false)
            {
                Logger.TraceSource.Error($"GetCache({cmId}) failed!");
                return;
            }

            var zipContentManifest = new System.Collections.Generic.List<string>();
            // An empty LocalName anywhere stops the cleanup before anything is deleted, so a
            // partial manifest cannot wipe needed files.
            foreach (var content in contentManifest.Contents.Select(x => x.LocalName))
            {
                if (string.IsNullOrEmpty(content))
                {
                    Logger.TraceSource.Error($"{cmId} - Invalid ContentManifestContent(LocalName).");
                    return;
                }
                zipContentManifest.Add(content);
            }

            // list Directory files and folders
            try
            {
                // Only top-level files are checked, comparing each bare file name with every
                // LocalName while ignoring case. For example, "app.zip" in the manifest keeps
                // "APP.ZIP" and deletes "setup.exe".
                foreach (string file in Directory.GetFiles(cacheDir))
                {
                    var cFileInfo = new FileInfo(file);
                    var cFile = cFileInfo.Name;
                    if (!zipContentManifest.Contains(cFile, StringComparer.OrdinalIgnoreCase))
                    {
                        File.Delete(file);
                    }
                }

                // Every subdirectory is deleted recursively, whatever the manifest lists, because
                // extracted output is assumed to be the only thing below the top level.
                foreach(string path in Directory.GetDirectories(cacheDir))
                {
                    Directory.Delete(path, true);
                }

                Logger.TraceSource.Information($"Extracted contents are deleted for app: {cmId}");
            }
            catch (Exception ex)
            {
                // An exception stops the cleanup partway, so files or directories already removed
                // stay removed and the rest stay in place.
                Logger.TraceSource.Error(ex);
            }
        }
    }
}
