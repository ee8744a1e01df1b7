/*
 * Decides whether an assembly is accepted by comparing a hash of its signing certificate's public
 * key against a fixed allow list. The certificate provider reads a certificate from the raw
 * assembly bytes, and the SHA-384 wrapper turns the public key bytes into a string.
 * IsCertificateValid then looks that string up in the set. Any failure to read the certificate or
 * compute the hash becomes false rather than an exception; only a null assemblyInfo throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Intel.Ccs.Client.Utils;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Core
{
    [SuppressMessage("ReSharper", "StringLiteralTypo", Justification = "External data")]
    internal class SignatureValidator : ISignatureValidator
    {
        private readonly ICertificateWrapperProvider _certificateWrapperProvider;

        private readonly ISha384Wrapper _sha384Wrapper;

        /// <summary>
        /// The entries must match the exact string form returned by ComputeHash. The default
        /// HashSet&lt;string&gt; comparer is ordinal and case-sensitive, so any difference in
        /// encoding or letter case causes a rejection. To accept another signing key, add its hash
        /// string here.
        /// </summary>
        private readonly HashSet<string> _validCertificatePublicKeyHash = new HashSet<string>
        {
            // Required for nuget package sign-off
            "PfTR9ceI0WDEFv1kmMzFJfthRZj94xye68apn559YPmrgPZDBn8uuoHLQ0JeB7ls",
            "QUjwVk64OnfyPjFRx9lURkTYupTTUvZBuqiBxM9mrHM3uLQfmkBjQl7b9qBskGWm",
            "TKT9Iove/pheCX7vbCIMuHpDCBI5wgIS5h43RIYwWHUHjrTvjbByRQbLWDuGj6YM",

            // Required for console self-update
            "LtEYwQwk8wIU6FhfY9YIeyutbS3QN9kWoExI12G9M0rhtbhflSFpE+6ALtY3hz5N",
            "qAGsVpfb4GfSyQQ9LAWs7LSTX6wQVqoOeS2XUXUIQME7wkBQaT9YocaPEwZHPYK6",
            "Dgpxa2ZwrIfhtm1/c+/FUQ7Qazhg2ztnQ9HZMrTI4UPF00PyIbiWoJPuYlDr4yKb",
            "8kN2wpCQop1xsUoimk8SLJL8WdvpKutF2l985bhxF5V2CSNaJskXy2erTgDovv8h",
            "g1sSby1ObVWjirIdpoEEfRL5bqQW68DfMz8cCzZCRflrSxPNsySjbTbkzqM7anUW",
            "teoot27HoezB/Z746Nyxpcr+ewE0Y4NpXL3EWXMBfG1qh4e/YOKayb6tj3TulJwu"
        };

        public SignatureValidator(ICertificateWrapperProvider certificateWrapper, ISha384Wrapper sha384Wrapper)
        {
            _certificateWrapperProvider = certificateWrapper ?? throw new ArgumentNullException(nameof(certificateWrapper));
            _sha384Wrapper = sha384Wrapper ?? throw new ArgumentNullException(nameof(sha384Wrapper));
        }

        /// <summary>
        /// Determines whether the assembly certificate is valid.
        /// </summary>
        /// <param name="assemblyInfo">The assembly info.</param>
        /// <returns>
        ///   <c>true</c> if the certificate is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCertificateValid(AssemblyInfo assemblyInfo)
        {
            if (assemblyInfo == null)
            {
                throw new ArgumentNullException(nameof(assemblyInfo));
            }

            // Returns null whenever no certificate could be read or hashing threw.
            var publicKeyHash = GetCertificatePublicKeyHash(assemblyInfo.RawBytes);

            // Treats null, empty and whitespace hashes as a failed read, so they are never looked
            // up in the set.
            if (string.IsNullOrWhiteSpace(publicKeyHash))
            {
                return false;
            }

            return _validCertificatePublicKeyHash.Contains(publicKeyHash);
        }

        /// <summary>
        /// Returns null in two cases: when the provider cannot create a certificate from the bytes,
        /// or when any call below throws.
        /// </summary>
        private string GetCertificatePublicKeyHash(byte[] assemblyBytes)
        {
            try
            {
                if (!_certificateWrapperProvider.TryCreate(assemblyBytes, out var certificate))
                {
                    return null;
                }

                // The key is taken only from the certificate the provider extracted from these
                // bytes.
                var publicKeyBytes = certificate.GetPublicKeyBytes();

                // The result is compared as a plain string, so its format must match the
                // allow-list entries.
                return _sha384Wrapper.ComputeHash(publicKeyBytes);
            }
            catch
            {
                // Assuming that if the certificate is not valid, it cannot be read.
                // Capturing all exceptions is a sanity double check.
                return null;
            }
        }
    }
}
