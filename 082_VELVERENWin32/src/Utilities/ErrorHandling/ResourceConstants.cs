namespace VELVEREN.Win32.Utilities.ErrorHandling
{
    /// <summary>
    /// Keys of the provisioning messages in the project's resources (each key is the message's name).
    /// </summary>
    public static class ResourceConstants
    {
        public const string CopyFileCommand = nameof(CopyFileCommand);
        public const string CreateFolderCommand = nameof(CreateFolderCommand);
        public const string DeleteFileCommand = nameof(DeleteFileCommand);
        public const string EncryptedDriveNotFound = nameof(EncryptedDriveNotFound);
        public const string EncryptedDriveNotInstalled = nameof(EncryptedDriveNotInstalled);
        public const string InstallationComplete = nameof(InstallationComplete);
        public const string MoveFileCommand = nameof(MoveFileCommand);
        public const string RemoveFolderCommand = nameof(RemoveFolderCommand);
        public const string RenameFileCommand = nameof(RenameFileCommand);
        public const string RenameFolderCommand = nameof(RenameFolderCommand);
        public const string RunCommand = nameof(RunCommand);
        public const string SourceDriveNotExists = nameof(SourceDriveNotExists);
        public const string SourceFileNotPresent = nameof(SourceFileNotPresent);
        public const string WrongCommand = nameof(WrongCommand);
    }
}
