/*
 * Rewrites content download manifests whose relay-server entries, Source elements with Type="RS",
 * carry encrypted URLs. DecryptRelayServerSourcesAsync finds those elements and fetches the device
 * HMAC token through IUnifiedHandler only when at least one exists. It hashes the token into an
 * AES key and replaces each element's text with the decrypted URL, while
 * RemoveRelayServerSourceElementsIfPresent deletes the elements instead. Both methods parse with
 * whitespace preserved. They return the input string untouched when it is empty or has no such
 * elements, and a reserialized document otherwise. Parse, token-fetch and decryption failures are
 * raised as CryptographicException.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using Microsoft.Extensions.Logging;
using SystemConvert = System.Convert;
using SystemXml = System.Xml;
using System.Xml.Linq;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Decrypts Relay Server <c>ContentSource</c> payloads in a content download manifest using the device's
    /// HMAC key (shared with Alps as the base AES-256 key). The value is treated as already Base64-encoded
    /// ciphertext, then the decrypted bytes are Base64-decoded to recover the URL. The plaintext URL is written
    /// back in place so downstream parsing can resolve it.
    /// </summary>
    public class RelayServerManifestSourceHandler : IRelayServerManifestSourceHandler
    {
        private const string SourceElement = "Source";

        private const string TypeAttribute = "Type";

        private const string RelayServerType = "RS";

        /// <summary>
        /// Length of the IV stored at the front of each decoded package; it matches the AES block
        /// size.
        /// </summary>
        private const int AesIvSizeBytes = 16;

        private readonly IUnifiedHandler unifiedHandler;

        private readonly ILogger<RelayServerManifestSourceHandler> logger;

        public RelayServerManifestSourceHandler(IUnifiedHandler unifiedHandler, ILogger<RelayServerManifestSourceHandler> logger)
        {
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<string> DecryptRelayServerSourcesAsync(string contentManifestXml)
        {
            if (string.IsNullOrEmpty(contentManifestXml))
            {
                logger.LogWarning("Content manifest is null or empty, skipping Relay Server source decryption.");
                return contentManifestXml;
            }

            var doc = ParseManifestDocument(contentManifestXml);
            var rsElements = GetRelayServerSourceElements(doc);

            logger.LogDebug("Found {Count} Relay Server ContentSource entries in content manifest.", rsElements.Count);

            // Returning the original string here avoids both reserializing the document and
            // fetching the token when there is nothing to decrypt.
            if (rsElements.Count == 0)
            {
                return contentManifestXml;
            }

            var hmacKey = await FetchHmacTokenAsync().ConfigureAwait(false);
            // SHA-256 of the token's UTF-8 bytes always yields 32 bytes, so AES runs with a
            // 256-bit key whatever the token's length.
            var aesKey = DeriveKey(hmacKey);

            // One bad element throws out of this loop, and because the document is local the
            // caller gets the exception and never a partly decrypted manifest.
            foreach (var element in rsElements)
            {
                var encryptedValue = element.Value;
                var plaintext = DecryptRelayUrl(encryptedValue, aesKey);
                element.Value = plaintext;
            }

            return SerializeDocument(doc);
        }

        public string RemoveRelayServerSourceElementsIfPresent(string contentManifestXml)
        {
            if (string.IsNullOrEmpty(contentManifestXml))
            {
                logger.LogWarning("Content manifest is null or empty, skipping Relay Server source decryption.");
                return contentManifestXml;
            }

            // Malformed XML raises CryptographicException here too, even though this path decrypts
            // nothing.
            var doc = ParseManifestDocument(contentManifestXml);
            var rsElements = GetRelayServerSourceElements(doc);
            if (rsElements.Count == 0)
            {
                return contentManifestXml;
            }

            // GetRelayServerSourceElements materialises its result with ToList, so removing
            // elements does not disturb the sequence being iterated.
            foreach (var element in rsElements)
            {
                element.Remove();
            }

            return SerializeDocument(doc);
        }

        /// <summary>
        /// Parses the manifest while preserving whitespace (and therefore any inline format marker) in text nodes.
        /// </summary>
        private static XDocument ParseManifestDocument(string contentManifestXml)
        {
            try
            {
                return XDocument.Parse(contentManifestXml, LoadOptions.PreserveWhitespace);
            }
            catch (SystemXml.XmlException ex)
            {
                // XmlException is wrapped so that callers deal with one exception type for both
                // parse and decryption failures.
                throw new CryptographicException("Content manifest is not well formed XML.", ex);
            }
        }

        private static string SerializeDocument(XDocument doc)
        {
            // DisableFormatting preserves whitespace from parsing; keep the original XML declaration explicitly.
            var xml = doc.ToString(SaveOptions.DisableFormatting);
            // XDocument.ToString omits the XML declaration, so it is prepended when the source had
            // one; a document without a declaration comes back without one.
            if (doc.Declaration == null)
            {
                return xml;
            }

            var declaration = doc.Declaration?.ToString();
            return declaration + xml;
        }

        /// <summary>
        /// Matches on the local name, so any namespace is ignored, and compares the Type attribute
        /// ordinally, so "rs" does not match.
        /// </summary>
        private static System.Collections.Generic.List<XElement> GetRelayServerSourceElements(XDocument doc)
        {
            return doc.Descendants()
                .Where(e => SourceElement.Equals(e.Name.LocalName, StringComparison.Ordinal)
                    && RelayServerType.Equals((string)e.Attribute(TypeAttribute), StringComparison.Ordinal))
                .ToList();
        }

        private static byte[] DeriveKey(string hmacToken)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(hmacToken));
            }
        }

        private static string DecryptRelayUrl(string encryptedPayload, byte[] key)
        {
            // Whitespace-only values are rejected as well; Trim before decoding tolerates the
            // surrounding whitespace that parsing preserved.
            if (string.IsNullOrWhiteSpace(encryptedPayload))
            {
                throw new CryptographicException("Relay Server content source value is empty.");
            }

            byte[] cipherAesPackage;
            try
            {
                cipherAesPackage = SystemConvert.FromBase64String(encryptedPayload.Trim());
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("Relay Server content source value is not valid Base64.", ex);
            }

            // The package needs the IV plus at least one byte. A 48-byte package, for example,
            // splits into a 16-byte IV and 32 bytes (two blocks) of ciphertext; exactly 16 bytes
            // is rejected.
            if (cipherAesPackage.Length <= AesIvSizeBytes)
            {
                throw new CryptographicException("Relay Server content source value is too short.");
            }

            var iv = new byte[AesIvSizeBytes];
            var cipherBytes = new byte[cipherAesPackage.Length - AesIvSizeBytes];
            Buffer.BlockCopy(cipherAesPackage, 0, iv, 0, AesIvSizeBytes);
            Buffer.BlockCopy(cipherAesPackage, AesIvSizeBytes, cipherBytes, 0, cipherBytes.Length);

            using (var aes = Aes.Create())
            {
                // CBC with PKCS7, so TransformFinalBlock strips the padding from the last block.
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var decryptor = aes.CreateDecryptor(key, iv))
                {
                    try
                    {
                        var plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                        // Two encoding layers: the decrypted bytes are UTF-8 Base64 text, which
                        // decodes again to a UTF-8 URL that may contain percent escapes, such as
                        // "%2F" becoming "/" after UnescapeDataString. A FormatException can only
                        // come from that inner Base64 decode and is rewrapped below.
                        var base64Url = Encoding.UTF8.GetString(plainBytes);
                        var urlBytes = SystemConvert.FromBase64String(base64Url);
                        var urlWithEscaping = Encoding.UTF8.GetString(urlBytes);
                        if (string.IsNullOrEmpty(urlWithEscaping))
                        {
                            throw new CryptographicException("Decrypted Relay Server URL is empty.");
                        }

                        return Uri.UnescapeDataString(urlWithEscaping);
                    }
                    catch (FormatException ex)
                    {
                        throw new CryptographicException("Decrypted Relay Server payload is not valid Base64.", ex);
                    }
                }
            }
        }

        private async Task<string> FetchHmacTokenAsync()
        {
            string tokenResult;
            try
            {
                // Any exception from the handler is rewrapped, with the original kept as the inner
                // exception.
                tokenResult = await this.unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new CryptographicException("Failed to fetch device HMAC token.", ex);
            }

            if (string.IsNullOrEmpty(tokenResult))
            {
                throw new CryptographicException("Device HMAC token is unavailable.");
            }

            return tokenResult;
        }
    }
}
