using System;
using System.IO;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Helper to create the files for command execution.
    /// </summary>
    public class FileExecutionHelper : IFileExecutionHelper
    {
        private const string FileExecution = @"Temp\Lanvaren\FileExecution";
        private const string FullPath = @"Temp\Lanvaren\FileExecution\";

        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<FileExecutionHelper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileExecutionHelper"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">fileSystemWrapper.</param>
        /// <param name="logger">logger.</param>
        public FileExecutionHelper(IFileSystemWrapper fileSystemWrapper, ILogger<FileExecutionHelper> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        /// <summary>
        /// Creates the file for storing the error.
        /// </summary>
        /// <returns></returns>
        public string CreateErrorFilePath()
        {
            // The folder is placed under the root of the system drive, for example
            // C:\Temp\Lanvaren\FileExecution\.
            string root = fileSystemWrapper.GetPathRoot(Environment.SystemDirectory);

            // Created before the path is built so the caller can write the file straight away.
            fileSystemWrapper.CreateDirectory(root + FileExecution);

            var errorFilePath = root + FullPath + Guid.NewGuid() + ".txt";

            logger.LogDebug("Error File Path : {errorFilePath}", errorFilePath);

            // Only a path to a new file is returned; on a GUID collision the method recurses for a
            // fresh one. The file itself is not created.
            if (!fileSystemWrapper.IsFileExists(errorFilePath))
            {
                return errorFilePath;
            }

            return CreateErrorFilePath();
        }
    }
}
