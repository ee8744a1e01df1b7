/*
 * Loads a file's bytes and their SHA-384 hash into an AssemblyInfo, which SecurityValidator passes
 * to the certificate check.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using Intel.Ccs.ClientCollector.Wrappers;
using System;
using System.Configuration.Assemblies;
using System.IO;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class AssemblyReader : IAssemblyReader
    {
        private readonly ISha384Wrapper _sha384Wrapper;
        private readonly IFileWrapper _fileWrapper;

        internal AssemblyReader(ISha384Wrapper sha384Wrapper, IFileWrapper fileWrapper)
        {
            _sha384Wrapper = sha384Wrapper ?? throw new ArgumentNullException(nameof(sha384Wrapper));
            _fileWrapper = fileWrapper ?? throw new ArgumentNullException(nameof(fileWrapper));
        }

        public AssemblyInfo Read(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException($"Value cannot be null or whitespace.", nameof(fileName));
            }

            // A blank name throws ArgumentException and a missing file throws
            // FileNotFoundException; CollectorClient's catch turns both into failed responses.
            if (!_fileWrapper.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            // Relative names resolve against the current working directory, and the returned
            // AssemblyInfo keeps the name as given, not this full path.
            string fileFullPath = Path.GetFullPath(fileName);
            byte[] assemblyBytes = _fileWrapper.ReadAllBytes(fileFullPath);
            string hashValue = _sha384Wrapper.ComputeHash(assemblyBytes);

            return new AssemblyInfo(fileName, assemblyBytes, hashValue, AssemblyHashAlgorithm.SHA384);
        }
    }
}
