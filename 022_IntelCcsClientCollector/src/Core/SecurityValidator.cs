/*
 * Gates use of the native collector DLL with two checks that CollectorClient calls in order:
 * DependencyLoaded for presence and location, then VerifySignature for the signing certificate.
 * The DLL path is fixed once at construction by joining the application base directory with the
 * given name, and both checks work on that same path. Each failure is logged at Error level and
 * returned as false rather than thrown, though the reader and validator used by VerifySignature
 * can still throw.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.ClientCollector.Interfaces;
using Intel.Ccs.ClientCollector.Utils;
using Intel.Ccs.ClientCollector.Wrappers;
using System;

namespace Intel.Ccs.ClientCollector.Core
{
    internal class SecurityValidator : ISecurityValidator
    {
        private readonly ILogger _logger;
        private readonly IFileWrapper _fileWrapper;
        private readonly IDirectoryHelper _directoryHelper;
        private readonly ISignatureValidator _signatureValidator;
        private readonly IAssemblyReader _assemblyReader;
        private readonly IPathWrapper _pathWrapper;
        private readonly string _collectorDllPath;

        internal SecurityValidator(
            ILogger logger,
            IFileWrapper fileWrapper,
            IDirectoryHelper directoryHelper,
            ISignatureValidator signatureValidator,
            IAssemblyReader assemblyReader,
            IPathWrapper pathWrapper,
            string collectorDllName
        )
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _fileWrapper = fileWrapper ?? throw new ArgumentNullException(nameof(fileWrapper));
            _directoryHelper = directoryHelper ?? throw new ArgumentNullException(nameof(directoryHelper));
            _signatureValidator = signatureValidator ?? throw new ArgumentNullException(nameof(signatureValidator));
            _assemblyReader = assemblyReader ?? throw new ArgumentNullException(nameof(assemblyReader));
            _pathWrapper = pathWrapper ?? throw new ArgumentNullException(nameof(pathWrapper));

            if (string.IsNullOrEmpty(collectorDllName))
            {
                throw new ArgumentException("The name of the DLL cannot be null or empty.", nameof(collectorDllName));
            }

            // The base directory is read once here, so later changes to it do not move the DLL
            // path.
            var currentPath = _directoryHelper.GetCurrentBaseDirectory();
            _collectorDllPath = _pathWrapper.Combine(currentPath, collectorDllName);
        }

        /// <summary>
        /// Determines whether the unmanaged collector DLL is present in an existing,
        /// non-symbolic directory.
        /// </summary>
        /// <returns>True if the dependency is loaded, false otherwise.</returns>
        public bool DependencyLoaded()
        {
            // This is the directory part of the DLL path, which is the base directory the path was
            // built from.
            var currentPath = _pathWrapper.GetDirectoryName(_collectorDllPath);

            if (!_directoryHelper.Exists(currentPath))
            {
                _logger.LogMessage(LogLevel.Error, $"Directory {currentPath} does not exist. No dependencies will be loaded.", nameof(DependencyLoaded));
                return false;
            }

            // IsSymbolic reads the directory's attributes, so it is only reached after the
            // directory is known to exist. A reparse point, whether a junction or a symlink,
            // rejects the directory.
            if (_directoryHelper.IsSymbolic(currentPath))
            {
                _logger.LogMessage(LogLevel.Error, $"Directory {currentPath} is either Junction or Symlink. No dependencies will be loaded.", nameof(DependencyLoaded));
                return false;
            }

            _logger.LogMessage(LogLevel.Information, "Assembly Location : " + currentPath, nameof(DependencyLoaded));

            // The file itself is checked last, so a present directory with no DLL still fails.
            if (!_fileWrapper.Exists(_collectorDllPath))
            {
                _logger.LogMessage(LogLevel.Error, "Could not load dll. File is missing    : '" + _collectorDllPath + "'", nameof(DependencyLoaded));
                return false;
            }

            _logger.LogMessage(LogLevel.Information, "Collector dll path: " + _collectorDllPath, nameof(DependencyLoaded));
            return true;
        }

        public bool VerifySignature()
        {
            if (string.IsNullOrEmpty(_collectorDllPath))
            {
                _logger.LogMessage(LogLevel.Error, "Could not verify dll. Dll path is missing", nameof(VerifySignature));
                return false;
            }

            // Read throws FileNotFoundException if the file is gone, so this method relies on
            // DependencyLoaded having passed. The bytes it reads are what the certificate check
            // inspects.
            AssemblyInfo collectorAssemblyInfo = _assemblyReader.Read(_collectorDllPath);

            if (!_signatureValidator.IsCertificateValid(collectorAssemblyInfo))
            {
                // FileName here is the full path that was passed to Read.
                _logger.LogMessage(LogLevel.Error, "Invalid certificate: Skipped '" + collectorAssemblyInfo.FileName + "'", nameof(VerifySignature));
                return false;
            }

            return true;
        }
    }
}
