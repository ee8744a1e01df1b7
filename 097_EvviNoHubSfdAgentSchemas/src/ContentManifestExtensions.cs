using System;
using System.Globalization;
using System.Linq;

namespace EvviNo.Hub.SfdAgent.Schemas
{
    /// <summary>
    /// Look-ups in a content manifest for the SFD agent's cache and downloaders.
    /// </summary>
    public static class ContentManifestExtensions
    {
        /// <summary>
        /// The group setting (group Id = the content's SHA256) that names a content's <see cref="ContentManifestContentTypes"/>.
        /// </summary>
        public const string ContentTypeSetting = "ContentType";

        /// <summary>
        /// The content whose LocalName is <paramref name="path"/> or the file name at its end.
        /// </summary>
        public static bool GetContent(this ContentManifest contentManifest, string path, out ContentManifestContent content)
        {
            content = contentManifest?.Contents?.FirstOrDefault(c => !string.IsNullOrEmpty(c.LocalName) && !string.IsNullOrEmpty(path) &&
                (string.Equals(c.LocalName, path, StringComparison.OrdinalIgnoreCase) ||
                 path.EndsWith("\\" + c.LocalName, StringComparison.OrdinalIgnoreCase) ||
                 path.EndsWith("/" + c.LocalName, StringComparison.OrdinalIgnoreCase)));
            return content != null;
        }

        /// <summary>
        /// The content's type from its group's <see cref="ContentTypeSetting"/>; false when the manifest names none.
        /// </summary>
        public static bool GetContentType(this ContentManifestContent content, ContentManifest contentManifest, out ContentManifestContentTypes type)
        {
            type = ContentManifestContentTypes.None;
            var value = contentManifest?.GroupSettings?
                .Where(g => string.Equals(g.Id, content?.SHA256, StringComparison.OrdinalIgnoreCase))
                .SelectMany(g => g.Setting ?? Array.Empty<ContentManifestGroupSetting>())
                .FirstOrDefault(s => string.Equals(s.Key, ContentTypeSetting, StringComparison.OrdinalIgnoreCase))?.Value;
            return value != null && Enum.TryParse(value, true, out type);
        }

        /// <summary>
        /// True when a source URL is signed with an expiry that has passed: the "se" (ISO time) or "Expires" (Unix
        /// seconds) query parameter of a signed download URL.
        /// </summary>
        public static bool UrlTokenExpired(this ContentManifest contentManifest)
        {
            var now = DateTime.UtcNow;
            foreach (var source in contentManifest?.Contents?.SelectMany(c => c.Source ?? Array.Empty<ContentManifestContentSource>())
                                   ?? Enumerable.Empty<ContentManifestContentSource>())
            {
                if (!Uri.TryCreate(source.Value, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Query))
                {
                    continue;
                }

                foreach (var pair in uri.Query.TrimStart('?').Split('&'))
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    if (parts.Length != 2)
                    {
                        continue;
                    }

                    var value = Uri.UnescapeDataString(parts[1]);
                    if (string.Equals(parts[0], "se", StringComparison.OrdinalIgnoreCase) &&
                        DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var expiry) &&
                        expiry <= now)
                    {
                        return true;
                    }

                    if (string.Equals(parts[0], "Expires", StringComparison.OrdinalIgnoreCase) &&
                        long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds) &&
                        DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime <= now)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
