using System;
using System.Configuration.Assemblies;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class AssemblyInfo
    {
        public string FileName { get; }

        public byte[] RawBytes { get; }

        public string Hash { get; }

        public AssemblyHashAlgorithm HashAlgorithm { get; }

        internal AssemblyInfo(string fileName, byte[] rawBytes, string hash, AssemblyHashAlgorithm hashAlgorithm)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException($"Value cannot be null or whitespace.", nameof(fileName));
            }

            FileName = fileName;
            RawBytes = rawBytes ?? throw new ArgumentNullException(nameof(rawBytes));
            Hash = hash ?? throw new ArgumentNullException(nameof(hash));
            HashAlgorithm = hashAlgorithm;
        }
    }
}
