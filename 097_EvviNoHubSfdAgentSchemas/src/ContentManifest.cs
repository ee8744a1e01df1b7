using System;
using System.Xml.Serialization;

namespace EvviNo.Hub.SfdAgent.Schemas
{
    /// <remarks>
    /// Content manifest as the agent reads it: Identity, Contents/Content (each with its ordered
    /// Source elements) and GroupSettings/Group, whose Id is a content's SHA256.
    /// </remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1")]
    [XmlRoot(Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1", IsNullable = false)]
    public class ContentManifest
    {
        public ContentManifestIdentity Identity { get; set; }

        [XmlArrayItem("Content", IsNullable = false)]
        public ContentManifestContent[] Contents { get; set; }

        [XmlArrayItem("Group", IsNullable = false)]
        public ContentManifestGroup[] GroupSettings { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1")]
    public class ContentManifestIdentity
    {
        [XmlAttribute]
        public string Id { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1")]
    public class ContentManifestContent
    {
        [XmlElement("Source")]
        public ContentManifestContentSource[] Source { get; set; }

        [XmlAttribute]
        public string LocalName { get; set; }

        [XmlAttribute]
        public string FileSize { get; set; }

        [XmlAttribute]
        public string SHA256 { get; set; }

        [XmlAttribute]
        public string Transform { get; set; }
    }

    /// <remarks>One download source: its Type (AW, CDN, P2P, ...) and its URL or id as the element text.</remarks>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1")]
    public class ContentManifestContentSource
    {
        [XmlAttribute]
        public string Type { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1")]
    public class ContentManifestGroup
    {
        [XmlElement("Setting")]
        public ContentManifestGroupSetting[] Setting { get; set; }

        [XmlAttribute]
        public string Id { get; set; }
    }

    /// <remarks/>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://www.deploymanifest.example/schemas/ContentManifest/1")]
    public class ContentManifestGroupSetting
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
