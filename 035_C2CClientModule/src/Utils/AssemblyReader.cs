/*
 * Reads a file through IFileWrapper and packages its bytes, plus a digest string from
 * ISha384Wrapper, into an AssemblyInfo tagged SHA384. Validation comes first and in order: a blank
 * name throws ArgumentException, and a file the wrapper reports missing throws
 * FileNotFoundException. No bytes are read before both checks pass.
 */
using System;
using System.Configuration.Assemblies;
using System.IO;
using C2CClientModule.Interfaces;


namespace C2CClientModule.Utils
{
    internal class AssemblyReader : IAssemblyReader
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

            if (!_fileWrapper.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            // The read uses the full path resolved against the current directory, but the returned
            // AssemblyInfo keeps the name exactly as passed in.
            var filePath = Path.GetFullPath(fileName);
            var bytes = _fileWrapper.ReadAllBytes(filePath);

            var hash = _sha384Wrapper.ComputeHash(bytes);
            return new AssemblyInfo(fileName, bytes, hash, AssemblyHashAlgorithm.SHA384);
        }
    }
}
