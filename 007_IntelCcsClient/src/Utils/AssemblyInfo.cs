using System;
using System.Configuration.Assemblies;

namespace Intel.Ccs.Client.Utils
{
    internal class AssemblyInfo
    {
        public string FileName { get; }
        public byte[] RawBytes { get; }
        public string Hash { get; }
        public AssemblyHashAlgorithm HashAlgorithm { get; }

        public AssemblyInfo(string fileName, byte[] rawBytes, string hash, AssemblyHashAlgorithm hashAlgorithm)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(fileName));
            }

            this.FileName = fileName;
            this.RawBytes = rawBytes ?? throw new ArgumentNullException(nameof(rawBytes));
            this.Hash = hash ?? throw new ArgumentNullException(nameof(hash));
            this.HashAlgorithm = hashAlgorithm;
        }
    }
}
