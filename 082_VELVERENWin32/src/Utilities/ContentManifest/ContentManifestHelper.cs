using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities
{
    public interface IContentManifestHelper
    {
        /// <summary>
        /// Writes a content manifest for software distribution to read: protected with the data protection
        /// of the account it runs as when encryption is on, else as plain XML.
        /// </summary>
        Task WriteContentManifestAsync(string filePath, string contentManifest, bool isEncryptionEnabled);
    }

    public class ContentManifestHelper : IContentManifestHelper
    {
        private readonly ILogger<ContentManifestHelper> logger;

        public ContentManifestHelper(ILogger<ContentManifestHelper> logger)
        {
            this.logger = logger;
        }

        public async Task WriteContentManifestAsync(string filePath, string contentManifest, bool isEncryptionEnabled)
        {
            var data = Encoding.UTF8.GetBytes(contentManifest);
            if (isEncryptionEnabled)
            {
                data = ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
            }

            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true))
            {
                await stream.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
            }

            logger.LogDebug("Content manifest written to {FilePath}, encrypted: {IsEncryptionEnabled}", filePath, isEncryptionEnabled);
        }
    }
}
