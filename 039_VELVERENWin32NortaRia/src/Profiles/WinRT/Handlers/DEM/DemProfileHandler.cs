/*
 * Installs a desktop DEM configuration in several steps. It downloads an archive from the
 * profile's Source URL into a fixed ProgramData folder and checks its SHA-256 hash against
 * FileHash. It then empties or creates the profile's Destination folder, unzips the archive into
 * it and deletes the archive. Uninstall removes the Destination folder recursively, along with a
 * .DEMConfig file left in the download folder. The entity comes from a Characteristic or from
 * profile group settings, but a DemProfileEntity already held in the public property takes
 * precedence, and the group-based overloads store what they parse there. The per-user process
 * methods throw NotSupportedException.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.Utilities.HashValidator;
using VELVEREN.Win32.Utilities.SecurityManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Model;

using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.DEM
{
    public class DemProfileHandler : IProfileHandler
    {
        /// <summary>
        /// This is the download folder for the archive. Paths are built by appending the bare file
        /// name to this string, which relies on its trailing backslash.
        /// </summary>
        private const string Destination = @"C:\ProgramData\Lanvaren\";
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHashValidator hashValidator;
        private readonly IFileSystemAccessController fileSystemAccessController;
        private readonly IDemProfileHelper demProfileHelper;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<DemProfileHandler> logger;

        public DemProfileHandler(
            IFileSystemWrapper fileSystemWrapper,
            IParserHelper parserHelper,
            IProfileHelper profileHelper,
            IDemProfileHelper demProfileHelper,
            IHashValidator hashValidator,
            IFileSystemAccessController fileSystemAccessController,
            ILogger<DemProfileHandler> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.hashValidator = hashValidator;
            this.fileSystemAccessController = fileSystemAccessController;
            this.demProfileHelper = demProfileHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> InstallProfileAsync(
            string profileGroupId,
            bool isLocalEnforcement = false)
        {
            try
            {
                logger.LogDebug("InstallProfile {profileGroupId}", profileGroupId);
                // Once the property is set, the cached entity is used as is: profileGroupId is
                // then only logged, and a different group does not cause its settings to be read.
                if (DemProfileEntity == null)
                {
                    var profileValues = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                    // Stored in the property, so a later call to any entry point reuses this
                    // entity without parsing again.
                    DemProfileEntity = (DemProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.windowsdesktop.dem", profileValues);
                }

                return InstallProfileFromEntity(DemProfileEntity);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Installation of Dem Profile Failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        public Task<ExecutionResult> InstallProfileAsync(
            Characteristic characteristic,
            bool isLocalEnforcement = false)
        {
            try
            {
                logger.LogDebug("InstallProfile {characteristic}", characteristic);
                // Uses the cached entity if there is one, otherwise parses the characteristic;
                // unlike the group overloads, the parsed result is not stored in the property.
                var profileEntity = DemProfileEntity ??
                                    (DemProfileEntity)parserHelper.ParseProfileEntity(characteristic);

                // All the work is synchronous, so the result is wrapped in a completed task.
                return Task.FromResult(InstallProfileFromEntity(profileEntity));
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Installation of DEM profile failed.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
            }
        }

        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            try
            {
                logger.LogDebug("UnInstallProfile {characteristic}", characteristic);
                var profileEntity = DemProfileEntity ??
                                    (DemProfileEntity)parserHelper.ParseProfileEntity(characteristic);

                // UnInstallProfileFromEntity rethrows its exceptions, and this catch turns them
                // into Failed.
                return Task.FromResult(UnInstallProfileFromEntity(profileEntity));
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "UnInstallation of DEM profile failed.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed });
            }
        }

        /// <summary>
        /// Per-user processing is not supported for this profile type, so callers get an exception
        /// instead of a result.
        /// </summary>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                logger.LogInformation("Uninstalling of Dem profile initiated");
                if (DemProfileEntity == null)
                {
                    var profileValues = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                    DemProfileEntity = (DemProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.windowsdesktop.dem", profileValues);
                }

                return UnInstallProfileFromEntity(DemProfileEntity);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "UnInstallation of DEM profile failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        /// <summary>
        /// Set by the group-based overloads or by outside code; when it is non-null, all four
        /// install and uninstall paths use it and ignore the identifier or characteristic they were
        /// given.
        /// </summary>
        public DemProfileEntity DemProfileEntity { get; set; }

        private ExecutionResult InstallProfileFromEntity(DemProfileEntity demProfileEntity)
        {
            try
            {
                logger.LogInformation("Blob url ={Source}", demProfileEntity.Source);
                // An empty Source skips the download and falls through to Failed.
                if (!string.IsNullOrEmpty(demProfileEntity.Source))
                {
                    var fileName = DownloadFileAndPlaceInDestination(demProfileEntity);
                    // Unpacking happens only when FileHash is non-empty and matches the SHA-256 of
                    // the downloaded file; otherwise the method falls through to Failed.
                    if (!string.IsNullOrEmpty(demProfileEntity.FileHash) && IsHashValid(demProfileEntity, fileName))
                    {
                        logger.LogInformation("Hash validated with downloaded file");
                        // The target folder is emptied only after the hash matches, so a download
                        // that fails the check leaves the previously unpacked configuration in
                        // place.
                        ManageDirectoryForDem(demProfileEntity);

                        var isUnPackingSuccess = UnPackTheFile(fileName, demProfileEntity.Destination);
                        logger.LogInformation("Unzipping of downloaded file is {isUnPackingSuccess}", isUnPackingSuccess);
                        // The archive is deleted whether or not the unzip succeeded; the returned
                        // status reflects only the unzip outcome.
                        fileSystemWrapper.DeleteFile(Destination, fileName);
                        logger.LogInformation("Succesfully deleted zip file");
                        return new ExecutionResult { ExecutionStatus = isUnPackingSuccess ? ExecutionStatus.Success : ExecutionStatus.Failed };
                    }
                }

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Installation of DEM profile failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }

        private ExecutionResult UnInstallProfileFromEntity(
            DemProfileEntity demProfileEntity)
        {
            try
            {
                // A missing directory is not treated as an error; uninstall goes on to the archive
                // cleanup.
                if (fileSystemWrapper.IsDirectoryExists(demProfileEntity.Destination))
                {
                    logger.LogInformation("DEM directory found at {Destination}", demProfileEntity.Destination);
                    fileSystemWrapper.DeleteDirectory(demProfileEntity.Destination, true);
                }

                // Also clears a file with the .DEMConfig extension from the download folder, if
                // the lookup finds one.
                var fileInfo = fileSystemWrapper.GetFileWithExtensionExistsInDirectory(Destination, ".DEMConfig");

                if (fileInfo != null)
                {
                    logger.LogInformation("DEM config zip file found at {Destination}", Destination);
                    fileSystemWrapper.DeleteFile(Destination, fileInfo.Name);
                }

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Exception while deleting directory");
                // Rethrown so the public caller logs the error again and reports Failed; anything
                // deleted before the exception stays deleted.
                throw;
            }
        }

        private bool UnPackTheFile(string fileName, string unpackTo)
        {
            // The archive path is the download folder plus the bare name, and the wrapper's
            // boolean becomes the install status.
            return fileSystemWrapper.UnZipFile(Destination + fileName, unpackTo);
        }

        private bool IsHashValid(DemProfileEntity demProfileEntity, string fileName)
        {
            // Computes the SHA-256 of the file at Destination plus fileName and compares it with
            // the expected hash from the profile; how case or encoding is matched is left to
            // hashValidator.
            return hashValidator.Validate(
                Destination + fileName,
                HashAlgorithm.SHA256,
                demProfileEntity.FileHash);
        }

        private string DownloadFileAndPlaceInDestination(DemProfileEntity demProfileEntity)
        {
            // Creates the request, reads the response, removes an old .DEMConfig file and streams
            // the body into the download folder. Returns the file name used, or an empty string
            // when the response has no headers.
            var request = demProfileHelper.GetWebRequest(demProfileEntity.Source);

            var fileName = string.Empty;
            logger.LogInformation("Request triggered to pull Dem config file");
            var response = demProfileHelper.GetResponse(request);
            logger.LogDebug(
                "Total File Length : {ContentLength} Downloading From url :{Source}",
                response.ContentLength,
                demProfileEntity.Source);

            // When the response has no headers, no name is derived and nothing is written.
            if (response.Headers != null)
            {
                fileName = ExtractFileNameFromHeaders(response, demProfileEntity.Source);
                logger.LogInformation("Extracted filename from headers {fileName}", fileName);
                // The old archive is removed before writing, even when the extracted name turns
                // out to be empty.
                DeleteDemFileIfExists();
                logger.LogDebug("Creating New File and starting download.");
                if (!string.IsNullOrEmpty(fileName))
                {
                    demProfileHelper.CopyFileToDestination(response, Destination + fileName);
                }
            }

            // Closes the response once copying ends so that its connection is released.
            response.Close();
            return fileName;
        }

        private string ExtractFileNameFromHeaders(WebResponse response, string source)
        {
            var fileName = string.Empty;
            var culture = new CultureInfo("en");
            // Expects a name=value header: for attachment; filename="cfg.DEMConfig", splitting on
            // '=' and stripping the quotes gives cfg.DEMConfig.
            if (response.Headers.GetValues("Content-Disposition") != null)
            {
                fileName = response.Headers.GetValues("Content-Disposition")[0].Split('=')[1].Replace("\"", string.Empty);
            }
            else
            {
                // Without the header, the URL is split on '/' and '?' and the first segment
                // containing .DEMConfig in any case is taken. For example,
                // host/c/a.DEMConfig?sig=x gives a.DEMConfig, and if no segment matches the result
                // is null.
                fileName = source.Split('/', '?').FirstOrDefault(
                    w => culture.CompareInfo.IndexOf(w, ".DEMConfig", CompareOptions.OrdinalIgnoreCase) >= 0);
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                // Path.GetFileName keeps only the last path segment, so a name like ..\x.DEMConfig
                // becomes x.DEMConfig and lands directly in the download folder. A bare . or .. is
                // then rejected.
                fileName = Path.GetFileName(fileName);
                if (fileName == "." || fileName == "..")
                {
                    fileName = string.Empty;
                }
            }

            // The failure is logged but not thrown, so callers receive a null or empty name.
            if (string.IsNullOrEmpty(fileName))
            {
                logger.LogError("No file name is extracted from header or source");
            }

            return fileName;
        }

        private void ManageDirectoryForDem(DemProfileEntity demProfileEntity)
        {
            logger.LogInformation("Before unpacking delete Dem folder at target location");
            // Empties the folder's subfolders and files instead of deleting the folder itself, or
            // creates it when it is absent, so the folder exists before access is restricted and
            // the unzip writes into it.
            if (fileSystemWrapper.IsDirectoryExists(demProfileEntity.Destination))
            {
                foreach (var folder in fileSystemWrapper.GetDirectories(demProfileEntity.Destination))
                {
                    fileSystemWrapper.DeleteDirectory(folder, true);
                }

                foreach (var file in fileSystemWrapper.GetFiles(demProfileEntity.Destination))
                {
                    fileSystemWrapper.DeleteFile(file);
                }

                logger.LogInformation("Successfully deleted DEM folder");
            }
            else
            {
                logger.LogDebug("Target Directory doesn't exists :{Destination} ", demProfileEntity.Destination);
                fileSystemWrapper.CreateDirectory(demProfileEntity.Destination);
            }

            logger.LogInformation("Set access control for Dem folder");
            // Access restrictions are applied on every install, whether the folder already existed
            // or was just created.
            fileSystemAccessController.RestrictAccessPermission(demProfileEntity.Destination, true);
        }

        private void DeleteDemFileIfExists()
        {
            logger.LogInformation("Deleting Dem config file before downloading");
            // Removes a file with the .DEMConfig extension from the download folder, if the lookup
            // returns one, before a new archive is written.
            var fileInfo = fileSystemWrapper.GetFileWithExtensionExistsInDirectory(Destination, ".DEMConfig");

            if (fileInfo != null)
            {
                fileSystemWrapper.DeleteFile(Destination, fileInfo.Name);
            }
        }
    }
}
