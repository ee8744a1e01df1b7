/*
 * Reads a file's bytes and returns them in an AssemblyInfo together with their SHA-384 digest,
 * encoded as Base64 and tagged with the SHA384 algorithm.
 */
using Intel.Ccs.Client.Wrappers;
using System;
using System.Configuration.Assemblies;
using System.IO;

namespace Intel.Ccs.Client.Utils
{
    internal class AssemblyReader :
        IAssemblyReader
    {
        private readonly ISha384Wrapper _sha384Wrapper;
        private readonly IFileWrapper _fileWrapper;
        public AssemblyReader(ISha384Wrapper sha384Wrapper, IFileWrapper fileWrapper)
        {
            _sha384Wrapper = sha384Wrapper ?? throw new ArgumentNullException(nameof(sha384Wrapper));
            _fileWrapper = fileWrapper ?? throw new ArgumentNullException(nameof(fileWrapper));
        }

        public AssemblyInfo Read(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(fileName));
            }

            // Existence is checked on the path as given, before it is made absolute; a missing
            // file raises FileNotFoundException carrying neither message nor file name.
            if (_fileWrapper.Exists(fileName) == false)
            {
                throw new FileNotFoundException();
            }

            var currentAssemblyPath = Path.GetFullPath(fileName);
            var assemblyRawBytes = _fileWrapper.ReadAllBytes(currentAssemblyPath);

            var assemblyHash = _sha384Wrapper.ComputeHash(assemblyRawBytes);

            // The AssemblyInfo keeps the fileName as passed, possibly relative, not the full path
            // that was read.
            return new AssemblyInfo(fileName, assemblyRawBytes, assemblyHash, AssemblyHashAlgorithm.SHA384);
        }
    }
}
