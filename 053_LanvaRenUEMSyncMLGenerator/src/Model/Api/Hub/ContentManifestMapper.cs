/*
 * Builds a content manifest for a set of distribution contents. Each item becomes one content
 * entry, holding its download sources, size, local name and SHA-256 digest, plus one group keyed
 * by that digest that records the item's content type. Entries and groups are built in input
 * order, so the two arrays line up by index. The manifest's identity is the identifier passed in
 * by the caller.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    public class ContentManifestMapper
    {
        private const string DecompressZip = "DecompressZip";
        private const string Type = "Type";
        private const string ZipFileExtension = ".zip";

        public ContentManifest CreateContentManifest(string transactionIdentifier, IList<DistributionContent> distributionContents)
        {
            var identity = new ContentManifestIdentity { Id = transactionIdentifier };

            var contentList = new List<ContentManifestContentsContent>();
            var groupsettings = new List<ContentManifestGroup>();
            // Map Distribution content 
            var contentElementsList = distributionContents.ToList();
            contentElementsList.ForEach(distributionContent =>
            {
                // Only a digest whose Algorithm is exactly SHA256 counts, and the first one wins;
                // with none, the entry's SHA256 and its group Id are both null.
                var digest = distributionContent.Digests.FirstOrDefault(y => y.Algorithm == "SHA256");
                var sources = MapContentSources(distributionContent);

                var content = new ContentManifestContentsContent
                {
                    Source = sources.ToArray(),
                    FileSize = distributionContent.Size.ToString(),
                    LocalName = distributionContent.Name,
                    SHA256 = digest?.Value
                };

                // The group Id is the content's SHA-256, so two items with the same digest produce
                // groups with the same Id.
                var groupElement = GenerateGroupSettingsForContent(content.SHA256, distributionContent.ContentType);
                // The extension match ignores case, so a name such as Setup.ZIP also gets the
                // DecompressZip transform.
                if (distributionContent.Name.EndsWith(ZipFileExtension, StringComparison.OrdinalIgnoreCase))
                {
                    content.Transform = DecompressZip;
                }
                groupsettings.Add(groupElement);
                contentList.Add(content);
                
            });

            return new ContentManifest
            {
                Identity = identity,
                Contents = new ContentManifestContents
                {
                    Content = contentList.ToArray()
                },
                GroupSettings = groupsettings.ToArray()
            };
        }

        /// <summary>
        /// Each source keeps its Type string and takes its value from the address field of the
        /// matching subclass, where P2P uses BlobId rather than a URL. An unknown type keeps the
        /// empty string, while a known type on a mismatched object gives null from the as-cast.
        /// </summary>
        private List<ContentManifestContentsContentSource> MapContentSources(DistributionContent distributionContent)
        {
            var sources = new List<ContentManifestContentsContentSource>();
            var contentSources = distributionContent.Sources.ToList();
            contentSources.ForEach(src =>
            {
                var type = src.Type;
                var url = string.Empty;
                switch (type)
                {
                    case "AW":
                        url = (src as AWSource)?.Url;
                        break;
                    case "CDN":
                    case "Http":
                        url = (src as HttpSource)?.Url;
                        break;
                    case "P2P":
                        url = (src as P2PSource)?.BlobId;
                        break;
                    case "CACHED_AW":
                        url = (src as AwCachedSource)?.Url;
                        break;
                    case "CACHED_CDN":
                        url = (src as CdnCachedSource)?.Url;
                        break;
                    case "P2P_BC":
                        url = (src as P2PBranchCacheSource)?.Url;
                        break;
                    case "RS":
                        url = (src as RelayServerSource)?.Url;
                        break;
                }

                var source = new ContentManifestContentsContentSource
                {
                    Type = type,
                    Value = url
                };

                sources.Add(source);
            });

            return sources;
        }
        private ContentManifestGroup GenerateGroupSettingsForContent(string sha, ContentType contentType)
        {
            // The Type setting holds the enum member's name as given by ToString.
            var contentManifestGroupSetting = new ContentManifestGroupSetting { Key = Type, Value = contentType.ToString() };
            return new ContentManifestGroup { Id = sha, Setting = new[] { contentManifestGroupSetting } };
        }
    }
}
