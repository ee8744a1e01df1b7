using System;
using System.Xml.Serialization;
using LanvaRen.UEM.SyncML.Generator.Model;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    /// <summary>
    /// Content manifest read by the deployment agent: &lt;ContentManifest&gt; with Identity,
    /// Contents/Content (each with its ordered Source elements) and GroupSettings/Group (Setting
    /// elements keyed by the content's SHA256).
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ContentManifest.Namespace)]
    [XmlRoot(Namespace = ContentManifest.Namespace, IsNullable = false)]
    public class ContentManifest
    {
        public const string Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1";

        public ContentManifestIdentity Identity { get; set; }

        public ContentManifestContents Contents { get; set; }

        [XmlArrayItem("Group", IsNullable = false)]
        public ContentManifestGroup[] GroupSettings { get; set; }
    }

    /// <summary>
    /// The content manifest's Id; the deployment manifest's ContentManifest element carries the
    /// same Id to point at it.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ContentManifestIdentity
    {
        [XmlAttribute]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ContentManifest.Namespace)]
    public class ContentManifestContents
    {
        [XmlElement("Content")]
        public ContentManifestContentsContent[] Content { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ContentManifest.Namespace)]
    public class ContentManifestContentsContent
    {
        [XmlElement("Source")]
        public ContentManifestContentsContentSource[] Source { get; set; }

        [XmlAttribute]
        public string LocalName { get; set; }

        [XmlAttribute]
        public string FileSize { get; set; }

        [XmlAttribute]
        public string SHA256 { get; set; }

        /// <summary>
        /// "DecompressZip" for zip content the agent unpacks after download.
        /// </summary>
        [XmlAttribute]
        public string Transform { get; set; }

        /// <summary>
        /// The blob the content came from; kept with the model, not written to the manifest.
        /// </summary>
        [XmlIgnore]
        public EntityKey BlobId { get; set; }

        [XmlIgnore]
        public Guid BlobUuid { get; set; }
    }

    /// <summary>
    /// One download source: Type (AW, CDN, P2P, ...) and its URL or blob id as the element text.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ContentManifest.Namespace)]
    public class ContentManifestContentsContentSource
    {
        public ContentManifestContentsContentSource()
        {
        }

        public ContentManifestContentsContentSource(string type, string value)
        {
            Type = type;
            Value = value;
        }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ContentManifest.Namespace)]
    public class ContentManifestGroup
    {
        [XmlElement("Setting")]
        public ContentManifestGroupSetting[] Setting { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true, Namespace = ContentManifest.Namespace)]
    public class ContentManifestGroupSetting
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
