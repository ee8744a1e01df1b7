/*
 * Accepts a file only when a certificate parsed from its bytes has a public key whose SHA-384
 * hash, in Base64, is in a fixed allow-list. SecurityValidator hands in the AssemblyInfo from
 * AssemblyReader, the certificate comes from ICertificateWrapperProvider, and the hash comes from
 * the shared ISha384Wrapper.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using Intel.Ccs.ClientCollector.Wrappers;
using System;
using System.Collections.Generic;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class SignatureValidator : ISignatureValidator
    {
        private readonly ICertificateWrapperProvider _certificateWrapperProvider;
        private readonly ISha384Wrapper _sha384Wrapper;

        /// <summary>
        /// Entries must match the ComputeHash output exactly, including case, because the set uses
        /// ordinal string comparison.
        /// </summary>
        private readonly HashSet<string> _validCertificatePublicKeyHash = new HashSet<string>()
        {
            "Dgpxa2ZwrIfhtm1/c+/FUQ7Qazhg2ztnQ9HZMrTI4UPF00PyIbiWoJPuYlDr4yKb",
            "g1sSby1ObVWjirIdpoEEfRL5bqQW68DfMz8cCzZCRflrSxPNsySjbTbkzqM7anUW",
            "teoot27HoezB/Z746Nyxpcr+ewE0Y4NpXL3EWXMBfG1qh4e/YOKayb6tj3TulJwu",
        };

        internal SignatureValidator(ICertificateWrapperProvider certificateWrapper, ISha384Wrapper sha384Wrapper)
        {
            _certificateWrapperProvider = certificateWrapper ?? throw new ArgumentNullException(nameof(certificateWrapper));
            _sha384Wrapper = sha384Wrapper ?? throw new ArgumentNullException(nameof(sha384Wrapper));
        }

        public bool IsCertificateValid(AssemblyInfo assemblyInfo)
        {
            if (assemblyInfo == null)
            {
                throw new ArgumentNullException(nameof(assemblyInfo));
            }

            string x509CertPublicKeyHashString = GetCertificatePublicKeyHash(assemblyInfo.RawBytes);

            // A null from the helper, meaning no certificate or a failure, gives false.
            if (string.IsNullOrWhiteSpace(x509CertPublicKeyHashString))
            {
                return false;
            }

            return _validCertificatePublicKeyHash.Contains(x509CertPublicKeyHashString);
        }

        private string GetCertificatePublicKeyHash(byte[] assemblyBytes)
        {
            try
            {
                // Bytes that do not parse as a certificate make TryCreate return false.
                if (!_certificateWrapperProvider.TryCreate(assemblyBytes, out var certificate))
                {
                    return null;
                }

                byte[] publicKeyBytes = certificate.GetPublicKeyBytes();

                return _sha384Wrapper.ComputeHash(publicKeyBytes);
            }
            catch
            {
                // Any exception while parsing or hashing is swallowed and treated as no match.
                return null;
            }
        }
    }
}
