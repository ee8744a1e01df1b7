/*
 * Persists string entries as one file per id, named "<id>.data", inside a folder under the shared
 * data directory. DefaultStorage sits on top and hands it encrypted text. The constructor creates
 * that folder once and keeps its DirectoryInfo, and every method builds its path from it. In
 * read-only mode, each file that is written or read gets the ReadOnly attribute. Delete clears
 * that attribute again before removing the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Intel.Ccs.Client.Utils;
using Intel.Ccs.Client.Wrappers;
namespace Intel.Ccs.Client.Storage
{
    internal class FileSystemStorageRepo :
        IStorageRepository
    {
        /// <summary>
        /// Kept without the dot; GetAll removes Length + 1 characters to strip ".data" from each
        /// file name.
        /// </summary>
        private const string FileExtension = "data";
        private readonly IDirectoryHelper _directoryHelper;
        private readonly IFileWrapper _fileWrapper;
        private readonly bool _isReadOnlyStorage;

        /// <summary>
        /// The folder created by the constructor; through StorageFactory its name is the SHA-256
        /// hex of the storage name.
        /// </summary>
        internal DirectoryInfo WorkingDirectory { get; }

        public FileSystemStorageRepo(string workingDirectory, IFileSystemStorage fileSystemStorage,  IDirectoryHelper directoryHelper, IFileWrapper fileWrapper, bool isReadOnlyStorage = false)
        {
            if (workingDirectory == null)
            {
                throw new ArgumentNullException(nameof(workingDirectory));
            }

            if (fileSystemStorage == null)
            {
                throw new ArgumentNullException(nameof(fileSystemStorage));
            }

            _directoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
            _fileWrapper = fileWrapper ?? throw new ArgumentNullException(nameof(fileWrapper));
            _isReadOnlyStorage = isReadOnlyStorage;

            // Plain concatenation: DataDirectory ends in "/.data/", so a workingDirectory of
            // "AB12" gives "<base>/.data/AB12".
            var targetFolder = fileSystemStorage.DataDirectory + workingDirectory;

            // TryCreateDirectory turns only UnauthorizedAccessException into false. Creating a
            // folder that already exists succeeds, so the same storage can be opened again.
            if (directoryHelper.TryCreateDirectory(targetFolder, out DirectoryInfo targetStorageDirectory) == false)
            {
                throw new InvalidOperationException("The folder '" + targetFolder + "' was not created.");
            }

            WorkingDirectory = targetStorageDirectory;
        }

        /// <summary>
        /// Lazy iterator: the folder is listed on the first enumeration, not when GetAll is called,
        /// and subfolders are not searched.
        /// </summary>
        public IEnumerable<string> GetAll()
        {
            // get all files under working directory with extension type .data
            var result = _directoryHelper.GetFiles(WorkingDirectory.FullName, $"*.{FileExtension}", SearchOption.TopDirectoryOnly);

            foreach (var enumerator in result)
            {
                var fileName = enumerator.Name;
                // Example: "ProvisioningParameter.data" has 26 characters, and 26 - 4 - 1 = 21
                // keeps "ProvisioningParameter".
                var fixedFileName = fileName.Substring(0, fileName.Length - FileExtension.Length - 1);
                yield return fixedFileName;
            }
        }

        public Task<string> GetAsync(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(id));
            }

            var targetFileName = $"{WorkingDirectory.FullName}/{id}.{FileExtension}";

            if (_fileWrapper.Exists(targetFileName) == false)
            {
                // A missing file yields a completed task holding null rather than an exception;
                // DefaultStorage checks Exists beforehand and throws instead.
                return Task.FromResult<string>(null);
            }

            return GetInternalAsync();

            async Task<string> GetInternalAsync()
            {
                // In read-only mode the attribute is applied again on every read, not only after
                // writes.
                if (_isReadOnlyStorage)
                {
                    _fileWrapper.SetAttributes(targetFileName, FileAttributes.ReadOnly);
                }

                return await _fileWrapper.ReadAllTextAsync(targetFileName);
            }
        }

        public Task CreateAsync(string id, string content)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(id));
            }

            if (string.IsNullOrWhiteSpace(content))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(content));
            }

            return CreateInternalAsync();

            async Task CreateInternalAsync()
            {
                var targetFileName = $"{WorkingDirectory.FullName}/{id}.{FileExtension}";

                await _fileWrapper.WriteAllTextAsync(targetFileName, content, false);

                // The attribute is set only after the content is written; ClientStorage removes an
                // existing entry before writing a new one.
                if (_isReadOnlyStorage)
                {
                    _fileWrapper.SetAttributes(targetFileName, FileAttributes.ReadOnly);
                }
            }
        }

        public void Delete(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(id));
            }

            var targetFileName = $"{WorkingDirectory.FullName}/{id}.{FileExtension}";

            // Deleting a missing id does nothing here; DefaultStorage.Remove throws before ever
            // reaching this point.
            if (_fileWrapper.Exists(targetFileName) == false)
            {
                return;
            }

            var fileAttributes = _fileWrapper.GetAttributes(targetFileName);

            // Clears only the ReadOnly bit and keeps the other attributes, so ReadOnly|Archive
            // becomes Archive and the file can be deleted.
            if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                _fileWrapper.SetAttributes(targetFileName, fileAttributes & ~FileAttributes.ReadOnly);
            }

            _fileWrapper.Delete(targetFileName);
        }

        public bool Exists(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Value cannot be null or whitespace.",  nameof(id));
            }

            var targetFileName = $"{WorkingDirectory.FullName}/{id}.{FileExtension}";

            return _fileWrapper.Exists(targetFileName);
        }
    }
}
