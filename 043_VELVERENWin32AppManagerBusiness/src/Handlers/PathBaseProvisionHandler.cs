/*
 * Abstract base for provisioning commands that act on a single path. ProcessCommandAsync casts the
 * entity, expands its Path, and runs a chain of checks through FilePathHandler: encrypted-drive
 * state, whether the drive exists, and, for the delete-file key only, whether the file exists.
 * Derived handlers call it first and act on FilePathHandler.ModifiedPath only when Success is
 * true. The work runs synchronously and is wrapped in Task.FromResult.
 */
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.ErrorHandling;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    /// <summary>
    /// Path BaseProvision Handler Class
    /// </summary>
    public abstract class PathBaseProvisionHandler
    {
        /// <summary>
        /// Gets or sets the File Path Handler
        /// </summary>
        protected IFilePathHandler FilePathHandler { get; set; }

        /// <summary>
        /// Gets the File System Wrapper
        /// </summary>
        protected IFileSystemWrapper FileSystemWrapper { get; }
        /// <summary>
        /// A single static resource object is shared by every instance and every derived handler.
        /// </summary>
        public static GlobalizationResource RM { get; } = new GlobalizationResource();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filePathHandler">File Path Handler</param>
        /// <param name="fileSystemWrapper">File System Wrapper</param>
        protected PathBaseProvisionHandler(IFilePathHandler filePathHandler, IFileSystemWrapper fileSystemWrapper)
        {
            // The setter is protected, so derived handlers may replace the path handler after
            // construction.
            this.FilePathHandler = filePathHandler;
            FileSystemWrapper = fileSystemWrapper;
        }

        /// <summary>
        /// Process the abstract method Async
        /// </summary>
        /// <param name="baseProvisionEntity">base Provision Entity object</param>
        /// <param name="resourceKey">Resource Key</param>
        /// <returns>Response</returns>
        protected Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity, string resourceKey)
        {
            var provisionResponse = new ProcessResponse();
            try
            {
                // The entity must be a CreateFolderEntity or a type derived from it; otherwise the
                // cast throws and the catch reports the message.
                var createFolderEntity = (CreateFolderEntity)baseProvisionEntity;

                if (createFolderEntity == null)
                {
                    provisionResponse.Description = "baseProvisionEntity is null";
                    return Task.FromResult(provisionResponse);
                }

                // An empty description means that every check passed, and a non-empty one is the
                // user-facing reason for failure.
                provisionResponse.Description = GetResponseDescription(createFolderEntity, resourceKey);

                if (provisionResponse.Description.IsNullOrEmpty() == false)
                {
                    return Task.FromResult(provisionResponse);
                }

                provisionResponse.Success = true;
            }
            catch (Exception exception)
            {
                // This prefix uses ":" with no spaces, unlike the " : " used by the validation
                // messages.
                provisionResponse.Description = RM.GetString(resourceKey) + ":" + exception.Message;
            }

            return Task.FromResult(provisionResponse);
        }

        /// <summary>
        /// Get Response Description
        /// </summary>
        /// <param name="baseProvisionEntity">base Provision Entity object</param>
        /// <param name="resourceKey">Resource Key</param>
        /// <returns>Returns Response Description</returns>
        private string GetResponseDescription(BaseProvisionEntity baseProvisionEntity, string resourceKey)
        {
            var createFolderEntity = (CreateFolderEntity)baseProvisionEntity;
            // Environment references are expanded before the path goes to GetEncryptedDetails, and
            // the encryption and drive properties are read only after that call.
            var path = FilePathHandler.ReturnEnvironment(createFolderEntity.Path);

            FilePathHandler.GetEncryptedDetails(path);

            // Decision table: encrypted with registry and drive missing gives
            // EncryptedDriveNotFound; encrypted without registry gives EncryptedDriveNotInstalled;
            // encrypted with registry and drive present falls through to the general checks, as
            // does an unencrypted path.
            if (FilePathHandler.IsPathEncrypt)
            {
                if (FilePathHandler.HasEncryptRegistry)
                {
                    if (FilePathHandler.DriveExist == false)
                    {
                        return RM.GetString(resourceKey) + " : " + RM.GetString(ResourceConstants.EncryptedDriveNotFound);
                    }
                }
                else
                {
                    return RM.GetString(resourceKey) + " : " + RM.GetString(ResourceConstants.EncryptedDriveNotInstalled);
                }
            }
            // This check also runs for encrypted paths that passed above, so DriveExist is checked
            // again there.
            if (FilePathHandler.DriveExist == false)
            {
                return RM.GetString(resourceKey) + " : " + RM.GetString(ResourceConstants.SourceDriveNotExists) +
                       "-" + FilePathHandler.ModifiedPath;
            }

            // Only the literal key "DeleteFileCommand" adds the file-existence check, so renaming
            // that resource key would silently drop it.
            if ("DeleteFileCommand".Equals(resourceKey, StringComparison.Ordinal)
                && FileSystemWrapper.IsFileExists(FilePathHandler.ModifiedPath) == false)
            {
                return RM.GetString(resourceKey) + " : " + RM.GetString(ResourceConstants.SourceFileNotPresent) +
                       "-" + FilePathHandler.ModifiedPath;
            }

            return string.Empty;
        }
    }
}
