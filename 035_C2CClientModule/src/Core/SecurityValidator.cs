using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using C2CClientModule.Interfaces;
using C2CClientModule.Utils;
using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Core
{
    /// <summary>
    /// Checks that the two helper libraries sit in the base directory tree and are signed by an
    /// allowed certificate before anything loads them.
    /// </summary>
    internal class SecurityValidator : ISecurityValidator
    {
        private readonly ICertificateWrapperProvider _certificateWrapperProvider;
        private readonly ISha384Wrapper _sha384Wrapper;
        private readonly IDirectoryHelper _directoryHelper;
        private readonly IAssemblyReader _assemblyReader;
        private readonly IFileLocker _fileLockerFactory;
        private readonly ILogger _logger;
        /// <summary>
        /// Every failure result asks for another attempt after this many seconds.
        /// </summary>
        private const double NextExecutionTimeInSeconds = 10;
        private const string RpcDllFile = "rpc.dll";
        private const string EnrollmentDllFile = "enrollment.dll";

        public IFileInfoWrapper RpcDllInfo { get; private set; }

        private readonly List<IFileInfoWrapper> _files = new List<IFileInfoWrapper>();
        /// <summary>
        /// Base64 SHA-384 hashes of the signing certificate public keys that are accepted; a file
        /// passes only if its hash is in this set.
        /// </summary>
        private readonly HashSet<string> _validCertificatePublicKeyHash = new HashSet<string>()
        {
            "LtEYwQwk8wIU6FhfY9YIeyutbS3QN9kWoExI12G9M0rhtbhflSFpE+6ALtY3hz5N",
            "QUjwVk64OnfyPjFRx9lURkTYupTTUvZBuqiBxM9mrHM3uLQfmkBjQl7b9qBskGWm",
            "qAGsVpfb4GfSyQQ9LAWs7LSTX6wQVqoOeS2XUXUIQME7wkBQaT9YocaPEwZHPYK6",
            "g1sSby1ObVWjirIdpoEEfRL5bqQW68DfMz8cCzZCRflrSxPNsySjbTbkzqM7anUW",
            "teoot27HoezB/Z746Nyxpcr+ewE0Y4NpXL3EWXMBfG1qh4e/YOKayb6tj3TulJwu"
        };

        public SecurityValidator(
            ICertificateWrapperProvider certificateWrapper,
            ISha384Wrapper sha384Wrapper,
            IDirectoryHelper directoryHelper,
            IAssemblyReader assemblyReader,
            IFileLocker fileLockerFactory,
            ILogger logger)
        {
            _certificateWrapperProvider = certificateWrapper ?? throw new ArgumentNullException(nameof(certificateWrapper));
            _sha384Wrapper = sha384Wrapper ?? throw new ArgumentNullException(nameof(sha384Wrapper));
            _directoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
            _assemblyReader = assemblyReader ?? throw new ArgumentNullException(nameof(assemblyReader));
            _fileLockerFactory = fileLockerFactory ?? throw new ArgumentNullException(nameof(fileLockerFactory));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Call this before RpcSignatureVerified, which only checks the files collected here.
        /// Returns false with a ready failure task when the directory is missing, is a junction or
        /// symlink, or the file count is wrong.
        /// </summary>
        public bool DependenciesLoaded(out Task<ModuleExecutionResult> task)
        {
            task = null;

            string currentDirectory = _directoryHelper.GetCurrentBaseDirectory();

            if (!_directoryHelper.Exists(currentDirectory))
            {
                string message = $"Directory {currentDirectory} does not exist. No dependencies will be loaded.";
                _logger.LogMessage(LogLevel.Error, message, nameof(DependenciesLoaded));
                task = Task.FromResult(new ModuleExecutionResult(false, message, TimeSpan.FromSeconds(NextExecutionTimeInSeconds)));
                return false;
            }

            // Refusing a junction or symlink keeps the search from following a link into a
            // directory outside the base tree.
            if (_directoryHelper.IsSymbolic(currentDirectory))
            {
                string message = $"Directory {currentDirectory} is either Junction or Symlink. No dependencies will be loaded.";
                _logger.LogMessage(LogLevel.Error, message, nameof(DependenciesLoaded));
                task = Task.FromResult(new ModuleExecutionResult(false, message, TimeSpan.FromSeconds(NextExecutionTimeInSeconds)));
                return false;
            }

            IFileInfoWrapper[] rpcDllFileFound = _directoryHelper.GetFiles(currentDirectory, RpcDllFile, SearchOption.AllDirectories);
            IFileInfoWrapper[] enrollmentDllFoundFile = _directoryHelper.GetFiles(currentDirectory, EnrollmentDllFile, SearchOption.AllDirectories);

            // A null search result counts as no matches rather than throwing.
            _files.AddRange(rpcDllFileFound ?? Array.Empty<IFileInfoWrapper>());
            _files.AddRange(enrollmentDllFoundFile ?? Array.Empty<IFileInfoWrapper>());

            // Exactly one copy of each library is expected; a duplicate match in a subfolder also
            // makes the count differ from 2 and stops loading. Files are appended on every call,
            // so a second call on the same instance sees a count of 4 and fails.
            if (_files.Count != 2 || rpcDllFileFound?.Length != 1 || enrollmentDllFoundFile?.Length != 1)
            {
                string message = $"Not all dependent files were found. No dependencies will be loaded.";
                _logger.LogMessage(LogLevel.Error, message, nameof(DependenciesLoaded));
                task = Task.FromResult(new ModuleExecutionResult(false, message, TimeSpan.FromSeconds(NextExecutionTimeInSeconds)));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stops at the first file that fails and leaves RpcDllInfo unset unless rpc.dll was
        /// checked before that point.
        /// </summary>
        public bool RpcSignatureVerified(out Task<ModuleExecutionResult> task)
        {
            task = null;

            foreach (var file in _files)
            {
                // The lock stays held while the file is read and its certificate is checked.
                using (_fileLockerFactory.LockFile(file.FullName))
                {
                    AssemblyInfo assemblymetadata = _assemblyReader.Read(file.FullName);

                    if (!IsCertificateValid(assemblymetadata))
                    {
                        string message = $"File {file.Name} is not properly signed. No dependencies will be loaded.";
                        _logger.LogMessage(LogLevel.Error, message, nameof(RpcSignatureVerified));
                        task = Task.FromResult(new ModuleExecutionResult(false, message, TimeSpan.FromSeconds(NextExecutionTimeInSeconds)));
                        return false;
                    }

                    if (file.Name == RpcDllFile)
                    {
                        RpcDllInfo = file;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Null or blank hashes fail, so a file with no readable certificate is never accepted.
        /// </summary>
        private bool IsCertificateValid(AssemblyInfo assemblyInfo)
        {
            if (assemblyInfo == null)
            {
                throw new ArgumentNullException(nameof(assemblyInfo));
            }

            string certificateHash = GetCertificatePublicKeyHash(assemblyInfo.RawBytes);

            if (string.IsNullOrWhiteSpace(certificateHash))
            {
                return false;
            }

            return _validCertificatePublicKeyHash.Contains(certificateHash);
        }

        /// <summary>
        /// Any exception while the certificate is read or hashed gives null, which
        /// IsCertificateValid treats as unsigned.
        /// </summary>
        private string GetCertificatePublicKeyHash(byte[] assemblyBytes)
        {
            try
            {
                if (!_certificateWrapperProvider.TryCreate(assemblyBytes, out var certificate))
                {
                    return null;
                }

                byte[] publicKey = certificate.GetPublicKeyBytes();
                return _sha384Wrapper.ComputeHash(publicKey);
            }
            catch
            {
                return null;
            }
        }
    }
}
