namespace VELVEREN.Win32.AppManagerBusiness.Handlers
{
    using System;

    using System.Threading.Tasks;

    using VELVEREN.Win32.AppManagerBusiness.Properties;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;

    /// <summary>
    /// This class provide the abstraction/base class for all of the source file handler.
    /// </summary>
    public abstract class SourceBaseProvisionHandler
    {
        /// <summary>
        /// Gets or sets the file system handler.
        /// </summary>
        /// <value>
        /// The file system handler.
        /// </value>
        protected IFilePathHandler SourceFilePathHandler { get; set; }

        /// <summary>
        /// Gets or sets the destination file system handler path.
        /// </summary>
        /// <value>
        /// The file system handler.
        /// </value>
        protected IFilePathHandler TargetFilePathHandler { get; set; }

        /// <summary>
        /// Gets or sets the file system wrapper.
        /// </summary>
        /// <value>
        /// The file system wrapper.
        /// </value>
        protected IFileSystemWrapper FileSystemWrapper { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceBaseProvisionHandler" /> class.
        /// </summary>
        /// <param name="sourceFilePathHandler">The source file handler.</param>
        /// <param name="targetFilePathHandler">The target file handler.</param>
        /// <param name="fileSystemWrapper">The file system wrapper.</param>
        protected SourceBaseProvisionHandler(
            IFilePathHandler sourceFilePathHandler, IFilePathHandler targetFilePathHandler, IFileSystemWrapper fileSystemWrapper)
        {
            SourceFilePathHandler = sourceFilePathHandler;
            TargetFilePathHandler = targetFilePathHandler;
            FileSystemWrapper = fileSystemWrapper;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="baseProvisionEntity">The base provision entity.</param>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>Task.</returns>
        protected Task<ProcessResponse> ProcessCommandAsync(BaseProvisionEntity baseProvisionEntity, string resourceKey)
        {
            var processResponse = new ProcessResponse();
            try
            {
                // The cast throws InvalidCastException for a non-copy entity, which the catch
                // below turns into a failure description; only a null entity reaches the null
                // check.
                var copyFilesEntity = (CopyFilesEntity)baseProvisionEntity;
                if (copyFilesEntity == null)
                {
                    processResponse.Description = "baseProvisionEntity is null";
                    return Task.FromResult(processResponse);
                }

                // Any non-empty description means a check failed, so the response stays
                // unsuccessful and carries that message.
                processResponse.Description = GetResponseDescription(copyFilesEntity, resourceKey);
                if (!processResponse.Description.IsNullOrEmpty())
                {
                    return Task.FromResult(processResponse);
                }

                processResponse.Success = true;
            }
            catch (Exception ex)
            {
                // Exceptions are reported as the command's localized name, a colon and the
                // exception message, with Success left false.
                processResponse.Description = RM.GetString(resourceKey) + ":" + ex.Message;
            }

            return Task.FromResult(processResponse);
        }

        /// <summary>
        /// Gets the response description.
        /// </summary>
        /// <param name="baseProvisionEntity">The base provision entity.</param>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>System.String.</returns>
        private string GetResponseDescription(BaseProvisionEntity baseProvisionEntity, string resourceKey)
        {
            // Source checks run first; the target is checked only when the source passed and a
            // target handler was supplied, so handlers built without one skip target validation
            // entirely.
            var responseDescription =
                GetSourceResponseDescription(baseProvisionEntity, resourceKey);
            if (responseDescription.IsNullOrEmpty() && TargetFilePathHandler != null)
            {
                responseDescription = GetTargetResponseDescription(baseProvisionEntity, resourceKey);
            }

            return responseDescription;
        }

        /// <summary>
        /// Gets the source response description.
        /// </summary>
        /// <param name="baseProvisionEntity">The base provision entity.</param>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>System.String.</returns>
        private string GetSourceResponseDescription(BaseProvisionEntity baseProvisionEntity, string resourceKey)
        {
            var copyFilesEntity = (CopyFilesEntity)baseProvisionEntity;
            // The source path is expanded through the handler before inspection, and ModifiedPath
            // below reports the path the handler actually checked.
            var sourcepath = SourceFilePathHandler.ReturnEnvironment(copyFilesEntity.Source);
            // GetEncryptedDetails must run before IsPathEncrypt, HasEncryptRegistry and DriveExist
            // are read, since those properties describe the last inspected path.
            SourceFilePathHandler.GetEncryptedDetails(sourcepath);
            // For an encrypted path, a missing registry entry means the encryption software is
            // absent, while a present entry with no drive means the encrypted drive is not
            // mounted.
            if (SourceFilePathHandler.IsPathEncrypt)
            {
                if (SourceFilePathHandler.HasEncryptRegistry)
                {
                    if (!SourceFilePathHandler.DriveExist)
                    {
                        return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.EncryptedDriveNotFound));
                    }
                }
                else
                {
                    return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.EncryptedDriveNotInstalled));
                }
            }

            // Unencrypted paths, and encrypted ones whose drive exists, still need the general
            // drive check.
            if (!SourceFilePathHandler.DriveExist)
            {
                return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.SourceDriveNotExists)) + "-" + SourceFilePathHandler.ModifiedPath;
            }

            // Rename-folder commands skip the file-existence check, since their source is a folder
            // rather than a file.
            if (!nameof(Resources.RenameFolderCommand).Equals(resourceKey) && !FileSystemWrapper.IsFileExists(SourceFilePathHandler.ModifiedPath))
            {
                return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.SourceFileNotPresent)) + "-" + SourceFilePathHandler.ModifiedPath;
            }

            // An empty string signals that every source check passed.
            return string.Empty;
        }

        /// <summary>
        /// Gets the target response description.
        /// </summary>
        /// <param name="baseProvisionEntity">The base provision entity.</param>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>System.String.</returns>
        private string GetTargetResponseDescription(BaseProvisionEntity baseProvisionEntity, string resourceKey)
        {
            var copyFilesEntity = (CopyFilesEntity)baseProvisionEntity;
            // Same order as the source checks: expand the path, inspect it, then read the
            // encryption and drive flags.
            var targetPath = TargetFilePathHandler.ReturnEnvironment(copyFilesEntity.Target);
            TargetFilePathHandler.GetEncryptedDetails(targetPath);
            if (TargetFilePathHandler.IsPathEncrypt)
            {
                if (TargetFilePathHandler.HasEncryptRegistry)
                {
                    if (!TargetFilePathHandler.DriveExist)
                    {
                        return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.EncryptedDriveNotFound));
                    }
                }
                else
                {
                    return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.EncryptedDriveNotInstalled));
                }
            }

            // Only the target drive is checked; the target file itself may not exist yet.
            if (!TargetFilePathHandler.DriveExist)
            {
                return RM.GetString(resourceKey) + " : " + RM.GetString(nameof(Resources.TargetDriveNotExist)) + "-" + TargetFilePathHandler.ModifiedPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        /// <value>
        /// The resource manager.
        /// </value>
        public static GlobalizationResource RM { get; } = new GlobalizationResource();
    }
}
