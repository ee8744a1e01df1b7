using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Wraps the app's LocalFolder for the file operations below; failures are logged rather than
    /// thrown to callers, except when listing the folder fails in DeleteAllFilesFromLocal.
    /// </summary>
    public class StorageOperations : IStorageOperations
    {
        private ILogger<StorageOperations> Logger { get; }

        public StorageOperations(ILogger<StorageOperations> logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Asynchronously deletes all files from the local storage. Excludes files in the provided exclude list.
        /// </summary>
        /// <param name="excludedList"> List of files to exclude from deletion.</param>
        /// <example>To exclude foo.txt add "foo.txt" to the excluded list.</example>
        public async Task DeleteAllFilesFromLocal(List<string> excludedList = null)
        {
            // DefaultQuery lists only the files directly in LocalFolder, so subfolders and their
            // contents are left in place.
            IReadOnlyList<StorageFile> fileList  = await ApplicationData.Current.LocalFolder.GetFilesAsync(CommonFileQuery.DefaultQuery);
            if (excludedList == null)
            {
                excludedList = new List<string>();

            }

            foreach (StorageFile file in fileList)
            {
                // Matching uses the bare file name with List.Contains, so it is exact and
                // case-sensitive and paths in the list never match.
                if (excludedList.Contains(file.Name))
                {
                    continue;
                }
                // Each delete is caught on its own so that one locked or missing file does not
                // stop the rest from being deleted.
                try
                {
                    await file.DeleteAsync();
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "{Method}: failed to delete '{FileName}'", "DeleteAllFilesFromLocal", file.Name);
                }
            }
        }

        /// <summary>
        /// Asynchronously deletes the file with the specified filename from the local storage.
        /// </summary>
        /// <param name="fileName"> File name of the file to be deleted.</param>
        public async Task DeleteFileFromLocal(string fileName)
        {
            try
            {
                // TryGetItemAsync returns null instead of throwing when nothing exists, so a
                // missing file is a silent no-op here.
                var file = await ApplicationData.Current.LocalFolder.TryGetItemAsync(fileName);
                if (file != null)
                {
                    // GetFileAsync throws if the name refers to a folder; the catch below logs
                    // that case.
                    await (await ApplicationData.Current.LocalFolder.GetFileAsync(fileName)).DeleteAsync();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, nameof(DeleteFileFromLocal));
            }
        }

        /// <summary>
        /// Asynchronously checks if provided file name exists in local storage.
        /// </summary>
        /// <param name="fileName"> File name of the file to be checked.</param>
        /// <returns>True, if a file with the specified filename exists in local storage. False otherwise.</returns>
        public async Task<bool> DoesFileExistInLocal(string fileName)
        {
            try
            {
                // Any failure to open the file, not just a missing one, is reported as false and
                // logged as an error.
                await ApplicationData.Current.LocalFolder.GetFileAsync(fileName);
                return true;
            }
            catch (Exception x)
            {
                Logger.LogError(x, nameof(DoesFileExistInLocal));
                return false;
            }
        }
    }
}
